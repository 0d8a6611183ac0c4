/*
 * While dragMousePoint is set, each physics step applies force at the button's touch position,
 * along the offset from that object to the touch, times 1000.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonForce : MonoBehaviour
{



	public GameObject dragMousePoint;



	void FixedUpdate ()
	{
		if (dragMousePoint) {
			var button = GetComponent<Button> ();
			var vector = button.touchPositionInWorld 
			             - new Vector2 (dragMousePoint.transform.position.x, dragMousePoint.transform.position.y);
			GetComponent<Rigidbody2D> ().AddForceAtPosition (vector * 1000, button.touchPositionInWorld);
		}

	}
}
