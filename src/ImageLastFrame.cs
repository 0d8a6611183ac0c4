/*
 * What an image animation shows when it ends: its first frame, the clear texture, or its last frame.
 */
using UnityEngine;

public enum ImageLastFrame{
	First,
	Clear,
	Last
}
