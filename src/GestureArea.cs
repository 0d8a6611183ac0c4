/*
 * Tracks one touch from OnDown through OnMove to OnUp against startPos. On each move it sends
 * target the offset from the down position under slideEvent. At most once per touch, it also sends
 * a direction under slideDistanceEvent when that offset passes slideDistance, and then blocks
 * direction messages for intervalLockSecond. A touch that never moved more than 12 units is
 * replayed on release as a down and up on SWMain.
 */
using UnityEngine;
using System.Collections;

public class GestureArea : MonoBehaviour
{
	bool isMoved;
	Vector2 startPos;

	[HideInInspector]
	public float
		slideDistance;
	[HideInInspector]
	public float
		intervalLockSecond = 0.2f;
	[HideInInspector]
	public string
		slideEvent = string.Empty;
	[HideInInspector]
	public string
		slideDistanceEvent = string.Empty;
	[HideInInspector]
	public GameObject target;
	[HideInInspector]
	public string _targetName;

	public float width { 
		get {
			return bc.size.x;
		}
		set {
			bc.size = new Vector2 (value, bc.size.y);
		}
	}

	public float height { 
		get {
			return bc.size.y;
		}
		set {
			bc.size = new Vector2 (bc.size.x, value);
		}
	}

	BoxCollider bc {
		get {
			return gameObject.GetComponent<BoxCollider> ();
		}
	}

	void Awake ()
	{
		// width and height read bc directly, so a collider must exist.
		if (bc == null) {
			gameObject.AddComponent<BoxCollider> ();
		}
	}

	bool called;
	bool locked;

	void OnDown (Vector2 pos)
	{
		called = false;
		isMoved = false;
		startPos = pos;
	}

	void OnMove (Vector2 pos)
	{

		// Only a null name skips this; the empty default still sends.
		if (slideEvent != null) {
			target.SendMessage (slideEvent, pos - startPos, SendMessageOptions.DontRequireReceiver);
		}

		if (called || locked) {
			return;
		}

		if (slideDistanceEvent != null) {
			// Horizontal wins: offset (60,80) with slideDistance 50 reports Right.
			if (pos.x - startPos.x > slideDistance) {
				called = true;
				target.SendMessage (slideDistanceEvent, SlideDirection.Right, SendMessageOptions.DontRequireReceiver);
			} else if (pos.x - startPos.x < -slideDistance) {
				called = true;
				target.SendMessage (slideDistanceEvent, SlideDirection.Left, SendMessageOptions.DontRequireReceiver);
			}else if (pos.y - startPos.y > slideDistance) {
				called = true;
				target.SendMessage (slideDistanceEvent, SlideDirection.Up, SendMessageOptions.DontRequireReceiver);
			} else if (pos.y - startPos.y < -slideDistance) {
				called = true;
				target.SendMessage (slideDistanceEvent, SlideDirection.Down, SendMessageOptions.DontRequireReceiver);
			}
		}

		if (called) {
			locked = true;
			// locked is cleared by Unlock after the interval, while called stays set until the
			// next OnDown.
			Invoke ("Unlock", intervalLockSecond);
		}
		// This tap threshold is fixed and does not depend on slideDistance.
		if (Vector2.Distance (pos, startPos) > 12) {
			isMoved = true;
		}
	}

	void Unlock ()
	{
		locked = false;
	}

	IEnumerator OnUp (Vector2 pos)
	{
		if (!isMoved) {		
			// The collider stays off from before the replayed down until after the replayed up 0.1
			// s later, and touchObject is cleared first.
			bc.enabled = false;

			SWMain.touchObject = null;
			SWMain.sharedSWMain.OnFingerDown (pos);
		
			yield return new WaitForSeconds (0.1f);
		
			SWMain.sharedSWMain.OnFingerUp (pos);
			bc.enabled = true;
		}
	}

}
