/*
 * Creates a gyroscope parallax: rotation rates are summed each frame into an offset clamped to
 * -1..1 per axis, scaled by level and halved, then applied to the floating objects and up to two
 * backgrounds relative to their starting local positions. AddGameObject and RemoveGameObject
 * change both lists together so each object keeps its recorded start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Motion effect.
/// 
/// Moves the background and floating objects with the device gyroscope.
/// </summary>
public class MotionEffect : MonoBehaviour
{
	public GameObject backgroundObject;
	public GameObject backgroundObject2;
	public bool calculateZDepth = false;

	float moveX = 0;
	float moveY = 0;
	
	public List<GameObject> floatingObjects;

	List<Vector3> objectPositions;
	Vector3 backgroundPosition;
	Vector3 backgroundPosition2;
	public float level = 20f;
	
	/// <summary>
	/// Records the start positions that Update offsets from and turns the gyroscope on; Update
	/// reads objectPositions, so this must have run first.
	/// </summary>
	void Start ()
	{
		objectPositions = new List<Vector3>();

		if (this.floatingObjects != null) {
			foreach (GameObject floatingObject in this.floatingObjects) 
			{
				if (floatingObject == null) {
					// A placeholder keeps the positions in step with the list's indices.
					this.objectPositions.Add(Vector3.zero);
					continue;	
				}
				
				this.objectPositions.Add(floatingObject.transform.localPosition);
			}
		}

		if (backgroundObject != null) {
			backgroundPosition = backgroundObject.transform.localPosition;
		}
		
		if (backgroundObject2 != null) {
			backgroundPosition2 = backgroundObject2.transform.localPosition;
		}

		Input.gyro.enabled = true;
	}

	void Update()
	{
		// Turning about y shifts along x, turning about x shifts along y the opposite way; the sum
		// holds at the clamp limits.
		moveX += Input.gyro.rotationRateUnbiased.y / 20;
		moveY -= Input.gyro.rotationRateUnbiased.x / 20;
		
		if (moveX > 1f) {
			moveX = 1f;
		} else if (moveX < -1f) {
			moveX = -1f;
		}
		
		if (moveY > 1f) {
			moveY = 1f;
		} else if (moveY < -1f) {
			moveY = -1f;
		}
		
		// E.g. moveX 1 and level 20 give an x offset of 10 units.
		Vector3 moveDirection = new Vector3(moveX * level, moveY * level, 0f) * 0.5f;
		
		if (this.floatingObjects != null) {
			for (int i = 0; i < floatingObjects.Count; i++) 
			{
				if (floatingObjects[i] == null) {
					continue;	
				}
				
				//模拟山脉不同距离的效果，离镜头越近，移动效果越强烈。
				if (calculateZDepth) {
					// Offset scaled by world z / 150 and inverted: at z 300 an object moves twice
					// the offset the other way, at z 0 not at all.
					floatingObjects[i].transform.localPosition = 
						objectPositions[i] - moveDirection * floatingObjects[i].transform.position.z / 150f;
				} else {
					floatingObjects[i].transform.localPosition = objectPositions[i] + moveDirection;
				}
			}
		}

		if (backgroundObject != null) {
			backgroundObject.transform.localPosition = this.backgroundPosition - moveDirection * 2f;
		}
		if (backgroundObject2 != null) {
			backgroundObject2.transform.localPosition = this.backgroundPosition2 - moveDirection;
		}
	}

	public void AddGameObject(GameObject gameObject) {
		this.floatingObjects.Add(gameObject);
		this.objectPositions.Add(gameObject.transform.localPosition);
	}

	/// <summary>
	/// Matches by reference and removes the entry from both lists; the break is required because
	/// floatingObjects was changed inside its own foreach.
	/// </summary>
	public void RemoveGameObject(GameObject gameObject,bool backToOrignalPosition = false) {
		int i = 0;
		foreach (GameObject go in this.floatingObjects)
		{
			if (go == gameObject) {
				this.floatingObjects.Remove(gameObject);
				if (backToOrignalPosition) {
					gameObject.transform.localPosition = this.objectPositions[i];
				}
				this.objectPositions.RemoveAt(i);
				break;
			}
			i++;
		}
	}
}
