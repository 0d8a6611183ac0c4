/*
 * Values are implicit, so Texture is zero and reordering changes them.
 */
using System;
using UnityEngine;

/**
 * Button의 외형 Type을 정의한 Enum.
 */
public enum ButtonAppearance{
	Texture,
	Model,
	Empty
}
