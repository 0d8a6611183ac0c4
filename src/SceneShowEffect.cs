/*
 * How a pushed scene comes in; None is zero, so it appears at once by default.
 */
using UnityEngine;

public enum SceneShowEffect{
	None,
	MoveInFromBottom,
	MoveInFromLeft,
	MoveInFromRight,
	MoveInFromTop
}
