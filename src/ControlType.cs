/*
 * MoveHorizontal is zero, so it is the default drag direction.
 */
using UnityEngine;

/**
 * Controller를 이용하여 DragView를 구현시 DragView되는 Form이 Drag되는 방식을 정의한다.
 */
public enum ControlType{
	MoveHorizontal, // 가로
	MoveVertical,   // 세로
	MoveFree        // 자유로이
}
