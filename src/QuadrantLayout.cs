/*
 * Screen corner AutoLayout anchors to, clockwise from top right: 1 top right, 2 bottom right,
 * 3 bottom left, 4 top left.
 */
using UnityEngine;

public enum QuadrantLayout{
	Quadrant1 = 0,
	Quadrant2,
	Quadrant3,
	Quadrant4
}
