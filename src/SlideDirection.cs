/*
 * Direction of a finger slide that GestureArea sends to its target.
 */
using UnityEngine;

public enum SlideDirection{
	Left,
	Right,
	Up,
	Down
}
