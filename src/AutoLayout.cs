/*
 * Anchors an object to a screen corner at fixed world-unit distances from that corner's two edges,
 * whatever the screen size. Corner and distances are kept in quadrant and margin. At Start,
 * resetMarginOffset turns them into a position using the main camera's pixel size and its
 * pixels-per-unit scale, and UpdateMarginOffset reads them back from the current position.
 */
using UnityEngine;

	/// <summary>
	/// SW Auto Layout
	/// </summary>
	[ExecuteInEditMode]
    [AddComponentMenu("Auto Layout #0")]
	public class AutoLayout : MonoBehaviour
	{
        [HideInInspector]
        public QuadrantLayout quadrant = QuadrantLayout.Quadrant1;
		[HideInInspector]
		public Vector2 margin = new Vector2(0f,0f);
		
		Vector3 lastPostion;

		// Use this for initialization
		private void Start ()
		{
			this.resetMarginOffset();

		}

		private void UpdateMarginOffset ()
		{
			// Pixels covered by one world unit along x; dividing the camera's pixel size by it
			// gives half the screen in world units, e.g. 1024 pixels at 2 per unit gives
			// halfCameraWidth 256.
			float perUnitToPixel = (Camera.main.WorldToScreenPoint (new Vector3 (1f, 0f, 0f)) - Camera.main.WorldToScreenPoint (new Vector3 (0f, 0f, 0f))).x;
			float halfCameraWidth = Camera.main.pixelWidth / 2f / perUnitToPixel;
			float halfCameraHeight = Camera.main.pixelHeight / 2f / perUnitToPixel;
			Vector3 currentPosition = this.transform.position;
			
			// Quadrants run clockwise from top right (1 top right, 2 bottom right, 3 bottom left,
			// 4 top left), and a point on an axis takes the first matching branch. E.g.
			// halfCameraWidth 256 and x 200 give margin.x 56.
			if (currentPosition.x >= 0f && currentPosition.y >= 0f) {
				this.quadrant = QuadrantLayout.Quadrant1;
				this.margin = new Vector2(halfCameraWidth-currentPosition.x, halfCameraHeight-currentPosition.y);
			} else if (currentPosition.x >= 0f && currentPosition.y <= 0f) {
				this.quadrant = QuadrantLayout.Quadrant2;
				this.margin = new Vector2(halfCameraWidth-currentPosition.x, halfCameraHeight+currentPosition.y);
			} else if (currentPosition.x <= 0f && currentPosition.y <= 0f) {
				this.quadrant = QuadrantLayout.Quadrant3;
				this.margin = new Vector2(halfCameraWidth+currentPosition.x, halfCameraHeight+currentPosition.y);
			} else if (currentPosition.x <= 0f && currentPosition.y >= 0f) {
				this.quadrant = QuadrantLayout.Quadrant4;
				this.margin = new Vector2(halfCameraWidth+currentPosition.x, halfCameraHeight-currentPosition.y);
			}
		}
		
		
		private void resetMarginOffset()
		{	
			Vector3 targetPosition = Vector3.zero;
			
			float perUnitToPixel = (Camera.main.WorldToScreenPoint(new Vector3(1f,0f,0f))
										-Camera.main.WorldToScreenPoint(new Vector3(0f,0f,0f))).x;
			
			// A zero scale would divide by zero, so the position is left as it is.
			if (perUnitToPixel == 0f) {
				return;
			} else {
			
			float halfCameraWidth = Camera.main.pixelWidth / 2f / perUnitToPixel;
			float halfCameraHeight = Camera.main.pixelHeight / 2f / perUnitToPixel;
			
			switch (this.quadrant) {
			case QuadrantLayout.Quadrant1:
				targetPosition = new Vector3(halfCameraWidth - this.margin.x, halfCameraHeight - this.margin.y, 0f);
				break;
			case QuadrantLayout.Quadrant2:
				targetPosition = new Vector3(halfCameraWidth - this.margin.x, this.margin.y - halfCameraHeight, 0f);
				break;
			case QuadrantLayout.Quadrant3:
				targetPosition = new Vector3(this.margin.x - halfCameraWidth, this.margin.y - halfCameraHeight, 0f);	
				break;
			case QuadrantLayout.Quadrant4:
				targetPosition = new Vector3(this.margin.x - halfCameraWidth, halfCameraHeight - this.margin.y, 0f);
				break;
			}

			// Only x and y are laid out; the object keeps its own depth.
			targetPosition.z = this.transform.position.z;
			this.transform.position = targetPosition;
			}
		}
		
	}
