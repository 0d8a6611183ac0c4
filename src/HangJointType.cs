/*
 * Joint a View hangs by; nothing reads it, and None is the only value.
 */
using UnityEngine;

public enum HangJointType{
	None
}
