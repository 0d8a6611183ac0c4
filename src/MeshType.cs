/*
 * Mesh shapes a View builds. Normal is another name for Simple (the plain quad), so Sprite is one.
 */
using UnityEngine;

public enum MeshType{
	Simple = 0,
	Normal = Simple,
	Sprite,
	Extendable,
	Ellipse
}
