/*
 * Kinds of JsonData node; OBJECT is zero, so an unset type reads as an object.
 */
using UnityEngine;

public enum JsonType{
	OBJECT,
	ARRAY,
	STRING,
	NUMBER,
	BOOL
}
