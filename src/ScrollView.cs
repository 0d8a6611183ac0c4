/*
 * Sets up a scrollable area. It expects a "TouchArea" child with a BoxCollider and a
 * "ScrollAbleObject" child with a TouchMove, which does the actual dragging. Most properties pass
 * straight through to that TouchMove. Awake places Mask objects just outside the touch area on
 * each scrolling axis; they can also block outside touches. It can add scroll bar images and, when
 * paging is on, sets the page size to the touch area. TouchMoveEvnet passes movement on to
 * touchMoveHandle subscribers.
 */
using UnityEngine;

public class ScrollView : MonoBehaviour
{
	/// <summary>
	/// 触摸区域
	/// </summary>
	[HideInInspector]
	public BoxCollider touchArea;
	
	//移动物体
	[HideInInspector]
	public GameObject target;
	
	//阻挡外部点击
	[HideInInspector]
	public bool blockTouchOutSide = true;
	
	//自动隐藏
	[HideInInspector]
	public bool autoHide = true;
	
	//目标名字
	[HideInInspector]
	public string _targetName;

	[HideInInspector]
	public string pageChangeEvent;

	[HideInInspector]
	public string scrollingEvent;

	[HideInInspector]
	public PageControl pc;

	public delegate void TouchDidMove(ScrollView scrollView, Vector3 offsetPosition);
	public event TouchDidMove touchMoveHandle;
	
	[HideInInspector]
	public bool showScrollBar ;
	[HideInInspector]
	public Texture2D scrollBarHorizontalTexture;
	[HideInInspector]
	public Texture2D scrollBarVerticalTexture;
	
	/// <summary>
	/// Holds only the collider added last.
	/// </summary>
	private BoxCollider bc;
	
	public GameObject scrollAbleObject{
		get{
			return transform.FindChild("ScrollAbleObject").gameObject;
		}
	}
	/// <summary>
	/// Looked up again on every access, so the child must keep this exact name.
	/// </summary>
	private TouchMove tm{
		get{
			return transform.FindChild("ScrollAbleObject").GetComponent<TouchMove>();
		}
	}
	
	/// <summary>
	/// Negative sizes are stored as 0. The right and down limits are always reset to 0.
	/// </summary>
	public Vector2 contentSize{
		set{
			tm.moveRightWidth = 0;
			tm.moveDownHeight = 0;
			if(touchArea == null)
			{
				touchArea = transform.Find("TouchArea").GetComponent<BoxCollider>();
			}
			tm.moveUpHeight = value.y;
			tm.moveLeftWidth = value.x;
			if(tm.moveLeftWidth < 0)
			{
				tm.moveLeftWidth = 0;
			}
			if(tm.moveUpHeight < 0)
			{
				tm.moveUpHeight = 0;
			}
		}
		get{
			return new Vector2(tm.moveLeftWidth, tm.moveUpHeight);
		}
	}
	
	//内容偏移
	public Vector2 contentOffset{
		set{
			tm.contentOffset = value;
		}
		get{
			return tm.contentOffset;
		}
	}
	//分页
	public bool pagingEnabled{
		set{
			tm.pagingEnabled = value;
		}
		get{
			return tm.pagingEnabled;
		}
	}
	public int currentPage{
		set{
			tm.currentPage = value;
		}
		get{
			return tm.currentPage;
		}
	}
	//滚动
	public bool scrollEnabled{
		set{
			tm.enabled = value;
		}
		get{
			return tm.enabled;
		}
	}
	
	//设置当前页
	public void SetCurrentPageAnimated(int page, float animationTime=0.3f){
		tm.SetCurrentPageAnimated(page, animationTime);
	}
	public int totalPageCount{
		get{
			return tm.totalPageCount;
		}
	}
	
	void Awake ()
	{
		// The depth is the z distance from this object to the touch area; masks are given it.
		touchArea = transform.Find ("TouchArea").GetComponent<BoxCollider> ();
		tm.touchArea = touchArea;
		if (pc != null) tm.pageControl = pc;
		
		//调整物体位置
		var depth = transform.position.z - touchArea.transform.position.z;//内容
		
		// Each mask is 1440 units deep and is centred half its size plus half the area beyond the
		// edge. For example, a 400-high area at y=0 puts the top mask at y=920, so the mask's
		// lower edge sits on the area's top edge at 200.
		if (tm.controlType == ControlType.MoveVertical || tm.controlType == ControlType.MoveFree) {
			
			
			//上面的遮罩
			GameObject mask = new GameObject ();
			mask.name = "MaskTop";
			Mask topMask = mask.AddComponent<Mask> ();
			topMask.width = (int)touchArea.size.x;
			topMask.height = 1440;//根据实际需求改变
			topMask.transform.parent = transform;
			topMask.depth = depth;
			topMask.transform.localPosition = new Vector3(touchArea.transform.localPosition.x + touchArea.center.x,
			                                              touchArea.transform.localPosition.y + touchArea.center.y +(touchArea.size.y+topMask.height)/2, 
			                                              0);
			// The collider is centred at -depth, so it sits at the touch area's z and catches
			// touches that fall outside the area.
			if(blockTouchOutSide){
				bc = mask.AddComponent<BoxCollider> ();
				bc.center = new Vector3 (0, 0, -depth);
			}
			

			//下面的遮罩
			GameObject mask1 = new GameObject ();
			mask1.name = "MaskBottom";
			Mask bottomMask = mask1.AddComponent<Mask> ();
			bottomMask.width = (int)touchArea.size.x;
			bottomMask.height = 1440;//根据实际需求改变
			bottomMask.transform.parent = transform;
			bottomMask.depth = depth;
			bottomMask.transform.localPosition = new Vector3(touchArea.transform.localPosition.x + touchArea.center.x,
			                                                 touchArea.transform.localPosition.y + touchArea.center.y - (touchArea.size.y+bottomMask.height)/2 , 
			                                                 0);

			if(blockTouchOutSide){
				bc = mask1.AddComponent<BoxCollider> ();
				bc.center = new Vector3 (0, 0, -depth);
			}
			
		}
		
		if (tm.controlType == ControlType.MoveHorizontal || tm.controlType == ControlType.MoveFree) {
			
			//左边遮罩
			GameObject mask = new GameObject ();
			mask.name = "MaskLeft";
			Mask leftMask = mask.AddComponent<Mask> ();
			leftMask.width = 1440;//根据实际需求改变
			// In free mode the side masks are 1440 tall and also cover the corners; in horizontal
			// mode they match the area's height.
			if(tm.controlType == ControlType.MoveHorizontal)
			{
				leftMask.height = (int)touchArea.size.y;
			}else{
				leftMask.height = 1440;
			}
			leftMask.transform.parent = transform;
			leftMask.depth = depth;
			leftMask.transform.localPosition = new Vector3(touchArea.transform.localPosition.x + touchArea.center.x-(touchArea.size.x+leftMask.width)/2,
			                                               touchArea.transform.localPosition.y + touchArea.center.y, 
			                                               0);
			if(blockTouchOutSide){
				bc = mask.AddComponent<BoxCollider> ();
				bc.center = new Vector3 (0, 0, -depth);
			}
			
			//右面的遮罩
			GameObject mask1 = new GameObject ();
			mask1.name = "MaskRight";
			Mask rightMask = mask1.AddComponent<Mask> ();
			rightMask.width = 1440;//根据实际需求改变
			if(tm.controlType == ControlType.MoveHorizontal)
			{
				rightMask.height = (int)touchArea.size.y;
			}else{
				rightMask.height = 1440;
			}
			rightMask.transform.parent = transform;
			rightMask.depth = depth;
			rightMask.transform.localPosition = new Vector3(touchArea.transform.localPosition.x + touchArea.center.x + (touchArea.size.x+rightMask.width)/2 , 
			                                                touchArea.transform.localPosition.y + touchArea.center.y, 
			                                                0);
			if(blockTouchOutSide){
				bc = mask1.AddComponent<BoxCollider> ();
				bc.center = new Vector3 (0, 0, -depth);
			}
		}
		
		if(showScrollBar)
		{
			if(scrollBarVerticalTexture != null)
			{
				ImageView imageView = ImageView.Create("VerticalBar", scrollBarVerticalTexture, this.transform);
				imageView.renderMode = RenderMode.RGBA_OPACITY;
				// With autoHide the bar starts fully transparent.
				if(autoHide)
				{
					imageView.opacity = 0;
				}
				imageView.meshType = MeshType.Extendable;
				imageView.extendFixedWidth = 0;
				imageView.extendFixedHeight = 10;
				imageView.height = 60;
				// The bar is kept inside the right edge by its own width; the z of +1 puts it
				// behind the area.
				imageView.transform.position = touchArea.transform.position
					+ new Vector3(touchArea.size.x/2 - imageView.width/2, 0,1);
			}
			
			if(scrollBarHorizontalTexture != null)
			{
				ImageView imageView = ImageView.Create("HorizontalBar", scrollBarHorizontalTexture, this.transform);
				imageView.renderMode = RenderMode.RGBA_OPACITY;
				if(autoHide)
				{
					imageView.opacity = 0;
				}
				imageView.meshType = MeshType.Extendable;
				imageView.extendFixedWidth = 10;
				imageView.extendFixedHeight = 0;
				imageView.width = 60;
				// The horizontal bar sits just inside the bottom edge, set in by its own height.
				imageView.transform.position = touchArea.transform.position
					+ new Vector3(0,-touchArea.size.y/2 + imageView.height/2, 1);
			}
		}

		

		

		// Each page is exactly the visible touch area.
		if(pagingEnabled)
		{
			tm.pageSize = touchArea.size;
		}
	}
	
	
	
	/// <summary>
	/// Returns null if no object has that name or if it has no ScrollView.
	/// </summary>
	public static ScrollView Find (string name)
	{
		var go = GameObject.Find (name);
		if (go != null) {
			return go.GetComponent<ScrollView>();
		}
		return null;
	}
	
	public void TouchMoveEvnet(Vector3 offsetPosition){
		// With no subscribers the call does nothing.
		if(touchMoveHandle != null){
			touchMoveHandle(this, offsetPosition);
		}
	}
}
