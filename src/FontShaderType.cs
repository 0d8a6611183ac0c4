/*
 * Two font styles; Normal is zero, so it is the default.
 */
using UnityEngine;

public enum FontShaderType{
	Normal,
	Shadow
}
