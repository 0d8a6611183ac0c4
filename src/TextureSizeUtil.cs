/*
 * Returns a texture's width and height in pixels as a Vector2.
 */
using UnityEngine;

public class TextureSizeUtil
{
	public static Vector2 GetOriginalTextureSize(Texture2D texture)
	{
		return new Vector2(texture.width, texture.height);
	}
}
