/*
 * Transition of SceneMgr.LoadScene; TurnBlack is zero, the default, and None comes last.
 */
using UnityEngine;

public enum SceneChageEffect{
	TurnBlack = 0,
	TurnWhite,
	PushInFromLeft,
	PushInFromRight,
	PushInFromTop,
	PushInFromBottom,
	None
}
