/*
 * A cubic Bezier curve from p0 to p3 with control points p1 and p2; t runs from 0 to 1.
 */
using UnityEngine;

public class Bezier {
	Vector3 p0;
	Vector3 p1;
	Vector3 p2;
	Vector3 p3;

	public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		this.p3 = p3;
	}

	public Vector3 GetPointAtTime(float t) {
		float u = 1f - t;
		return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
	}
}
