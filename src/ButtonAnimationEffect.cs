/*
 * Explicit numbers fix each effect's stored value, with None as zero.
 */
using UnityEngine;

/**
 * SceneChange할 때 Button이 움직이는 방식.
 */
public enum ButtonAnimationEffect{
	None=0,
	EaseOutIn=1,
	EaseInOut=2,
	Bounce=3
	
}
