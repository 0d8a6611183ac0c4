/*
 * Lists 3D colliders, then 2D ones; Mesh is the zero default.
 */
using UnityEngine;


/**
 * Collider의 종류.
 */
public enum ButtonColliderType {
	Mesh,
	Box,
	Sphere,
	Box2D,
	Circle2D,
	Polygon2D,
}
