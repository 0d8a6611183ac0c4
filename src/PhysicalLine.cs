/*
 * Draws a textured line from a 2D spring or distance joint's connected anchor to its own anchor,
 * so that it looks like a rope. InitSetting runs once and creates a hidden helper object under the
 * joint's object. It also copies the width, tiling and z offset from the View component on that
 * object. Update then moves the helper to the joint anchor every frame. From the two points it
 * works out the line's position, its rotation and its length, which it applies either as y scale
 * or as texture tiling. When both joints are set, the spring joint is used.
 */
using UnityEngine;

public class PhysicalLine : ImageView
{
    /// <summary>
    /// Added to the joint object's z when placing the line; InitSetting replaces it with that
    /// View's zOffset.
    /// </summary>
    private float lineZOffset = -1;

	public SpringJoint2D springJoint;//物理绳索(弹簧)
	public DistanceJoint2D distanceJoint;//物理绳索
	public GameObject connectedPoint;//关联点
	
	public PhysicalLine () : base ()
	{
		
	}

	/// <summary>
	/// 初始化设置
	/// </summary>
	public void InitSetting ()
    {
        // Only the first call does any work; once connectedPoint exists, later calls change
        // nothing.
        if (connectedPoint == null)
        {
            if (springJoint != null)
            {
                connectedPoint = new GameObject();
                connectedPoint.name = "_connectedPoint";
                connectedPoint.transform.parent = springJoint.transform;
            }
            else if (distanceJoint != null)
            {
                connectedPoint = new GameObject();
                connectedPoint.name = "_connectedPoint";
                connectedPoint.transform.parent = distanceJoint.transform;
            }

            // With no joint assigned there is nothing to follow, so the line keeps its current
            // settings.
            if (connectedPoint == null)
            {
                return;
            }

            // The helper is kept inactive; only its transform is used, to turn the joint's local
            // anchor into world coordinates.
            connectedPoint.SetActive(false);

			// With a top-centre anchor and a unit height, scaling y by the distance stretches the
			// line from its pivot.
			anchorPoint = new Vector3(0.5f,1f);
			height = 1.0f;

			// The joint's GameObject must carry a View component, or the next line fails.
			var p = connectedPoint.transform.parent.GetComponent<View>();
			width = p.physicalLineWidth;
			isRepeat = p.isRepeatTexture;

            //图片重复或自动拉伸
			if(isRepeat){
				texture.wrapMode = TextureWrapMode.Repeat;//重复纹理
			}else{
				texture.wrapMode = TextureWrapMode.Clamp;//拉伸
				repeatX = 1;
				repeatY = 1;
			}
			lineZOffset = p.zOffset;
        }
    }
	
	void Update () {
		if (springJoint != null) {

			// Because the helper is a child of the joint's object, its world position becomes the
			// joint anchor in world space.
			connectedPoint.transform.localPosition = new Vector3 (springJoint.anchor.x, springJoint.anchor.y, 0);

			//由于有Joint组件，y坐标系统不一致问题，所以绘制部分，connectedAnchor代表着起始点，而anchor代表末尾
			transform.position = new Vector3 (springJoint.connectedAnchor.x, springJoint.connectedAnchor.y,
				springJoint.transform.position.z + lineZOffset);
			//规划点坐标
			Vector2 vPointA = new Vector2 (connectedPoint.transform.position.x, connectedPoint.transform.position.y);
			//基准坐标
			Vector2 vPointB = springJoint.connectedAnchor;
			
			// The angle turns the downward-hanging line toward point A. For example, with A=(1,0)
			// and B=(0,1), A.y<B.y gives atan((0-1)/(0-1))=45°, and rotating (0,-1) by 45° points
			// from B toward A. If A is directly above B, the branch adds 180 so the line flips
			// upward. Equal heights use ±90 and avoid a division by zero.
			var angle = 0.0f;

			//计算旋转角度
			if(vPointA.y==vPointB.y)
			{
				if(vPointA.x>vPointB.x){angle = 90;}
				else {angle = -90;}
			}
			else if(vPointA.y<vPointB.y)
			{
				angle = (Mathf.Atan((vPointB.x-vPointA.x)/(vPointA.y-vPointB.y))/Mathf.PI*180);
			}
			else if(vPointA.y>vPointB.y)
			{
				angle = (Mathf.Atan((vPointB.x-vPointA.x)/(vPointA.y-vPointB.y))/Mathf.PI*180+180);
			}

			//计算缩放量
			var distance = Vector2.Distance (connectedPoint.transform.position, springJoint.connectedAnchor);
			// In repeat mode the texture tiles instead of stretching. For example, a distance of
			// 256 with a 128-pixel texture sets a y tiling of 2.
			if (!isRepeat) {
				transform.localScale = new Vector3 (1, distance, 1);
			} else {
                //使用重复纹理
				this.height = distance;
				GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector2 (1, distance/texture.height);
			}
			transform.localEulerAngles = new Vector3(0,0,angle);
		}else if (distanceJoint != null) {
			
			connectedPoint.transform.localPosition = new Vector3 (distanceJoint.anchor.x, distanceJoint.anchor.y, 0);
			
			//由于有Joint组件，y坐标系统不一致问题，所以绘制部分，connectedAnchor代表着起始点，而anchor代表末尾
			transform.position = new Vector3 (distanceJoint.connectedAnchor.x, distanceJoint.connectedAnchor.y,
				distanceJoint.transform.position.z + lineZOffset);
			//规划点坐标
			Vector2 vPointA = new Vector2 (connectedPoint.transform.position.x, connectedPoint.transform.position.y);
			//基准坐标
			Vector2 vPointB = distanceJoint.connectedAnchor;
			
			var angle = 0.0f;
			//计算旋转角度
			if(vPointA.y==vPointB.y)
			{
				if(vPointA.x>vPointB.x){angle = 90;}
				else {angle = -90;}
			}
			else if(vPointA.y<vPointB.y)
			{
				angle = (Mathf.Atan((vPointB.x-vPointA.x)/(vPointA.y-vPointB.y))/Mathf.PI*180);
			}
			else if(vPointA.y>vPointB.y)
			{
				angle = (Mathf.Atan((vPointB.x-vPointA.x)/(vPointA.y-vPointB.y))/Mathf.PI*180+180);
			}

			//计算缩放量
			var distance = Vector2.Distance (connectedPoint.transform.position, distanceJoint.connectedAnchor);
			if (!isRepeat) {
				transform.localScale = new Vector3 (1, distance, 1);
			} else {
                //使用重复纹理
				this.height = distance;
				GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector2 (1, distance/texture.height);
			}
			transform.localEulerAngles = new Vector3(0,0,angle);
		}
	}


    /// <summary>
    /// The new line is sized to its texture when one is given, and it is parented only if a parent
    /// is passed.
    /// </summary>
    public static PhysicalLine Create (string name, Texture2D texture = null, Transform parent = null)
    {
		GameObject go = new GameObject ();
        go.name = name;
		PhysicalLine imageView = go.AddComponent<PhysicalLine> ();

        imageView.texture = texture;
        imageView.SizeToFit();

        if (parent!=null)
        {
            imageView.transform.parent = parent;
        }
        return imageView;
    }
}
