/*
 * A Mask covers with a plain colour (zero, the default) or with a texture.
 */
using UnityEngine;

public enum MaskType{
	Color = 0,
	Texture
}
