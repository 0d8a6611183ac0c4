/*
 * Explicit values make ButtonAnimationNone zero and keep every stored number fixed.
 */
using UnityEngine;

/**
 * Controller를 사용할 때 필요한 Animation의 종류를 나타낸다.
 */
public enum ButtonAnimationType{
	ButtonAnimationNone=0,
	Bigger=1,
	Smaller=2,
	MoveLeft=3,
	MoveRight=4,
	MoveUp=5,
	MoveDown=6
		
}
