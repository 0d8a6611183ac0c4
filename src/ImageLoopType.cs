/*
 * How an image animation repeats: ABAB plays every second loop backwards, AAA always forwards.
 */
using UnityEngine;

public enum ImageLoopType{
	ABAB,
	AAA
}
