/*
 * Shader choices of a View; RGBA is zero, the default, and CUSTOM leaves the material's own shader.
 */
using UnityEngine;

public enum RenderMode{
	RGBA = 0,
	RGBA_OPACITY,
	RGBA_SHADOW,
	RGB_BG,
	RGBA_BG,
	RGBA_FRONT,
	RGBA_COLOR,
	RGBA_FADE,
	RGB,
	RGBA_BRIGHTNESS,
	CUSTOM
}
