/*
 * Makes this object a scrollable content layer. SWMain forwards finger down, move and up events,
 * and the object follows the drag along the axes its controlType allows, bounded by
 * origianlPosition plus minOffset and maxOffset. Dragging past a bound is damped, and after
 * release Update keeps moving the object by offsetSpeed, which decays each frame and is pulled
 * back inside the bounds. With pagingEnabled the release instead snaps to a page of width
 * pageSize.x, updates an optional PageControl and notifies the parent ScrollView's target. Each
 * position change made through touchPosition reports the offset to the ScrollView and
 * touchMoveHandle, and scroll bars under the parent track that position. A short tap is replayed
 * after a delay so it reaches whatever lies behind touchArea.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves this object according to touch input.
/// </summary>
public class TouchMove : MonoBehaviour
{
    /// <summary>
    /// Receives the total offset from origianlPosition, not the change since the last call.
    /// </summary>
    public delegate void TouchDidMove(Vector3 offsetPosition);
    public event TouchDidMove touchMoveHandle;

    #region Data
    // The type of input that the object should interpret.
    public ControlType controlType = ControlType.MoveVertical;

    [HideInInspector]
    public PageControl pageControl;    // 翻页性能的控制点
    /// <summary>
    /// Set in the moveLeftWidth setter as the whole number of pages in the left width plus one.
    /// </summary>
    [HideInInspector]
    public int totalPageCount;         // 一共有多少页
    [SerializeField]
    [HideInInspector]
    private int _currentPage;

    // The furthest left and right this object can go.
    [HideInInspector]
    public Vector3 minOffset;
    /// <summary>
    /// minOffset holds the negated left and down widths, maxOffset the right and up widths, both
    /// relative to origianlPosition.
    /// </summary>
    [HideInInspector]
    public Vector3 maxOffset;
    // These are the calculated positions that the object can reach.
    private Vector3 minPosition;
    /// <summary>
    /// Absolute local bounds, recomputed by UpdateMoveLimit from origianlPosition and the offsets.
    /// </summary>
    private Vector3 maxPosition;
    // The point where the finger first pressed the screen.
    private Vector2 startPoint;
    // The position of the control object when the finger first pressed the screen.
    private Vector3 controlObjectStartPoint;
    /// <summary>
    /// World units per screen pixel of finger travel, scaled by moveSpeed.
    /// </summary>
    private float _finalMoveSpeed;
    //当前是否为拖拽状态
    private bool moved;
    //是否在点击状态中
    private bool hitted;              
    //手指是否抬起
    private bool isup;   

    /// <summary>
    /// Collider hit-tested in IsTouchingThis; it is disabled briefly while a tap is replayed and
    /// deactivated by CheckEnable when there is no range to scroll.
    /// </summary>
    public BoxCollider touchArea;

    //上次移动到的位置
    private Vector3 origianlPosition;
    //触控对象的位置   
    private Vector3 lastPosition;
    //每帧的偏移量  
    private Vector3 offsetSpeed; 

    public bool pagingEnabled;  // 是否处于分页滑动模式
    /// <summary>
    /// Only pageSize.x is used, as the width of one page along x.
    /// </summary>
    public Vector2 pageSize;    // 每页的大小

    /// <summary>
    /// Found by name under the parent in Start; either may be absent.
    /// </summary>
    private Transform verticalBar;
    private Transform horizontalBar;
    private ScrollView scrollView;
    private Ray ray;
    private RaycastHit hit;

    #endregion

    /// <summary>
    /// 设置触控对象的位置
    /// </summary>
    public Vector3 touchPosition
    {
        get { return transform.localPosition; }
        set
        {
            // Listeners are told only when the position actually changes, and they get the offset
            // from origianlPosition.
            if (transform.localPosition != value)
            {
                if (scrollView != null)
                {
                    scrollView.TouchMoveEvnet(value - origianlPosition);
                }
                if (touchMoveHandle != null)
                {
                    touchMoveHandle(value - origianlPosition);
                }
            }

            transform.localPosition = value;
        }
    }



    /// <summary>
    /// 当前的页码 
    /// </summary>
    public int currentPage
    {
        set
        {
            // Clamps to 0 to totalPageCount - 1 and jumps without animation; e.g. pageSize.x = 10
            // and value 2 put the content at origianlPosition.x - 20. The change event fires only
            // when the page differs.
            if (value < 0)
            {
                value = 0;
            }
            else if (value >= totalPageCount)
            {
                value = totalPageCount - 1;
            }
            int oldPage = _currentPage;
            _currentPage = value;
            UpdatePageControl();
            touchPosition = origianlPosition - new Vector3(pageSize.x, 0, 0) * value;

            if (oldPage != _currentPage)
            {
                SendPageChangeEvent();
            }
        }
        get
        {
            return _currentPage;
        }
    }


    /// <summary>
    /// 带动画效果切换页面
    /// </summary>
    /// <param name="page">切换到的页码</param>
    /// <param name="animationTime">动画时间</param>
    public void SetCurrentPageAnimated(int page, float animationTime = 0.3f)
    {
        // Clamped the same way as currentPage.
        if (page < 0)
        {
            page = 0;
        }
        else if (page >= totalPageCount)
        {
            page = totalPageCount - 1;
        }
        _currentPage = page;
        UpdatePageControl();
        SWAnimator.MoveTo(transform, origianlPosition - new Vector3(pageSize.x, 0, 0) * page, animationTime, AnimatorEaseType.EaseInOutCubic);
        // The page change event is sent 0.1 s before the animation ends, or at once for times of
        // 0.1 s or less, and unlike currentPage it is sent even when the page is unchanged.
        float t = animationTime - 0.1f;
        if (t < 0)
        {
            t = 0;
        }
        Invoke("SendPageChangeEvent", t);
    }

    /// <summary>
    /// 更新页面控制点
    /// </summary>
    private void UpdatePageControl()
    {
        // Keeps the optional page dots in step with _currentPage.
        if (pageControl != null)
        {
            pageControl.currentPage = currentPage;
        }
    }

    /// <summary>
    /// 设置触控对象的移动速度
    /// </summary>
    public float moveSpeed
    {
        set
        {
            _moveSpeed = value;
            // Number of screen pixels one world unit spans along x for Camera.main; e.g. 100
            // pixels per unit and moveSpeed 1 give 0.01 world units per finger pixel.
            float pixelOf1M = (Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)) - Camera.main.WorldToScreenPoint(Vector3.zero)).x;
            _finalMoveSpeed = _moveSpeed / pixelOf1M;
        }

        get { return _moveSpeed; }
    }

    [SerializeField]
    [HideInInspector]
    private float _moveSpeed = 1f;


    /// <summary>
    /// 用值的方式设置向左移动的区域大小
    /// </summary>
    public float moveLeftWidth
    {
        set
        {
            // Negative widths clamp to 0. The left width also sets the page count: width 25 with
            // pageSize.x 10 gives (int)2.5 + 1 = 3 pages, and a single page hides the PageControl.
            if (value < 0)
            {
                value = 0;
            }
            minOffset.x = -value;
            totalPageCount = (int)(moveLeftWidth / pageSize.x) + 1;
            if (pageControl != null)
            {
                pageControl.numberOfPages = totalPageCount;
                pageControl.gameObject.SetActive(!(totalPageCount == 1));
            }
            // Bounds and collider state are refreshed after every width change.
            UpdateMoveLimit();
            CheckEnable();
        }
        get
        {
            return -minOffset.x;
        }
    }
    /// <summary>
    /// 用值的方式设置向右移动的区域大小
    /// </summary>
    public float moveRightWidth
    {
        set
        {
            // Same clamp and refresh as moveLeftWidth, without touching the page count.
            if (value < 0)
            {
                value = 0;
            }
            maxOffset.x = value;
            UpdateMoveLimit();
            CheckEnable();
        }
        get
        {
            return maxOffset.x;
        }
    }
    /// <summary>
    /// 用值的方式设置向上移动的区域大小
    /// </summary>
    public float moveUpHeight
    {
        set
        {
            // Same clamp and refresh; the up width is the only vertical range CheckEnable looks
            // at.
            if (value < 0)
            {
                value = 0;
            }
            maxOffset.y = value;
            UpdateMoveLimit();
            CheckEnable();
        }
        get
        {
            return maxOffset.y;
        }
    }
    /// <summary>
    /// 用值的方式设置向下移动的区域大小
    /// </summary>
    public float moveDownHeight
    {
        set
        {
            // Same clamp and refresh as the other widths.
            if (value < 0)
            {
                value = 0;
            }
            minOffset.y = -value;
            UpdateMoveLimit();
            CheckEnable();
        }
        get
        {
            return -minOffset.y;
        }
    }

    /// <summary>
    /// 检查是否可以移动，不可以移动时禁用碰撞器
    /// </summary>
    private void CheckEnable()
    {

        //如果是水平移动
        if (controlType == ControlType.MoveHorizontal && moveLeftWidth == 0)
        {
            // Horizontal mode looks only at the left width, vertical only at the up width, and
            // free only at those two, so a range that extends only right or down still deactivates
            // the touch area.
            touchArea.gameObject.SetActive(false);
        }
        else if (controlType == ControlType.MoveVertical && moveUpHeight == 0)  //如果是垂直移动
        {
            if (touchArea != null)
            {
                touchArea.gameObject.SetActive(false);
            }
        }
        else if (controlType == ControlType.MoveFree && moveUpHeight == 0 && moveLeftWidth == 0)  //如果是自由移动
        {
            touchArea.gameObject.SetActive(false);
        }
        else
        {
            touchArea.gameObject.SetActive(true);
        }
    }

    void Awake()
    {
        // origianlPosition must be captured first, because the width setter and UpdateMoveLimit
        // derive the bounds from it. Reassigning moveLeftWidth reruns its setter to compute the
        // page count and collider state from the serialized offsets.
        origianlPosition = transform.localPosition;
        offsetSpeed = Vector3.zero;
        lastPosition = touchPosition;//上次移动到的位置
        moveLeftWidth = moveLeftWidth;
        UpdatePageControl();
        UpdateMoveLimit();
    }

    void Start()
    {
        // Registers with SWMain to receive finger events, paired with removal in OnDestroy.
        // Expects a parent transform, which holds the optional ScrollView and bars.
        SWMain.sharedSWMain.AddScrollableObject(this);
        scrollView = transform.parent.GetComponent<ScrollView>();
        verticalBar = transform.parent.FindChild("VerticalBar");
        horizontalBar = transform.parent.FindChild("HorizontalBar");
    }

    /// <summary>
    ///  删除触摸对象时，解绑touchObject
    /// </summary>
    void OnDestroy()
    {
        SWMain.sharedSWMain.RemoveScrollableObject(this);
    }

    /// <summary>
    /// 让touchMove滚动到指定偏移位置 
    /// </summary>
    public Vector2 contentOffset
    {
        get
        {
            // Offset of the content from its resting position, dropping z.
            Vector3 offset = (touchPosition - origianlPosition);
            return new Vector2(offset.x, offset.y);
        }
        set
        {
            SetContentOffset(value, false);
        }
    }


    /// <summary>
    /// 让touchMove滚动到指定偏移位置 
    /// </summary>
    public void SetContentOffset(Vector2 offset, bool animated = false)
    {
        // The offset is relative to origianlPosition and clamped into the bounds on each axis;
        // e.g. minOffset.x = -50 and offset.x = -80 give origianlPosition.x - 50.
        Vector3 pos = origianlPosition + new Vector3(offset.x, offset.y, 0);

        if (pos.x < minPosition.x)
        {
            pos.x = minPosition.x;
        }
        else if (pos.x > maxPosition.x)
        {
            pos.x = maxPosition.x;
        }
        if (pos.y < minPosition.y)
        {
            pos.y = minPosition.y;
        }
        else if (pos.y > maxPosition.y)
        {
            pos.y = maxPosition.y;
        }

        if (animated)
        {
            // The animated path moves the transform through SWAnimator over 0.3 s.
            SWAnimator.MoveTo(transform, pos, 0.3f, AnimatorEaseType.AnimationCurve);
        }
        else
        {
            touchPosition = pos;
        }

    }

    /// <summary>
    /// 更新移动区域的限制
    /// </summary>
    void UpdateMoveLimit()
    {
        //更新滑动对象的移动速度
        moveSpeed = moveSpeed;
        // Reapplying moveSpeed above refreshes _finalMoveSpeed for the current camera. The bounds
        // are absolute and must be recomputed whenever origianlPosition or an offset changes.
        minPosition = origianlPosition + minOffset;//最小偏移位置
        maxPosition = origianlPosition + maxOffset;//最大偏移位置
        // Any leftover inertia is dropped so the content does not coast with stale bounds.
        offsetSpeed = new Vector3(0, 0, 0);
    }

    void OnDisable()
    {
        // Clears inertia so the content does not resume coasting when re-enabled.
        offsetSpeed = Vector2.zero;
    }

    void Update()
    {
        // While SWMain is locked, neither inertia nor the bar positions update.
        if (SWMain.locked)
        {
            return;
        }
        if (isup)  //如果手指抬起
        {
            // Inertia runs only after release and only outside paging mode, where OnFingerUp
            // animates the snap instead.
            if (!pagingEnabled)
            {
                // Speed shrinks by a factor of 1.05 each frame, so after about 14 frames it is
                // roughly halved.
                offsetSpeed /= 1.05f;  //降低移动的速度
                Vector3 pos = touchPosition;
                //纠正向左偏移
                if (controlType == ControlType.MoveHorizontal || controlType == ControlType.MoveFree)
                {
                    if (pos.x < minPosition.x)
                    {
                        // Past the lower x bound: if already heading back, speed is replaced by a
                        // fifth of the overshoot (10 units out gives 2 per frame), easing into the
                        // bound; if still heading out, a twelfth of the overshoot is added each
                        // frame until it turns around.
                        if (offsetSpeed.x > 0)
                        {
                            offsetSpeed.x = (minPosition.x - pos.x) / 5;
                        }
                        else
                        {
                            offsetSpeed.x += (minPosition.x - pos.x) / 12;
                        }
                    }
                    else
                    {
                        //向右偏移
                        if (pos.x > maxPosition.x)
                        {
                            // Mirror of the lower bound case for overshoot past maxPosition.x.
                            if (offsetSpeed.x < 0)
                            {
                                offsetSpeed.x = (maxPosition.x - pos.x) / 5;
                            }
                            else
                            {
                                offsetSpeed.x += (maxPosition.x - pos.x) / 12;
                            }
                        }
                    }
                }

                //向下偏移
                if (controlType == ControlType.MoveVertical || controlType == ControlType.MoveFree)
                {
                    if (pos.y < minPosition.y)
                    {
                        // Same spring rule as on x, applied to the vertical bounds.
                        if (offsetSpeed.y > 0)
                        {
                            offsetSpeed.y = (minPosition.y - pos.y) / 5;
                        }
                        else
                        {
                            offsetSpeed.y += (minPosition.y - pos.y) / 12;
                        }
                    }
                    else
                    {
                        //向上偏移
                        if (pos.y > maxPosition.y)
                        {
                            if (offsetSpeed.y < 0)
                            {
                                offsetSpeed.y = (maxPosition.y - pos.y) / 5;
                            }
                            else
                            {
                                offsetSpeed.y += (maxPosition.y - pos.y) / 12;
                            }
                        }
                    }
                }

                // Applied through touchPosition so listeners also see the coasting.
                touchPosition += offsetSpeed;
            }
        }
        if (verticalBar != null)
        {
            Vector3 pos = verticalBar.transform.localPosition;
            // Maps touchPosition.y from minPosition.y to maxPosition.y onto the ScrollView touch
            // area from its top edge to its bottom edge; halfway puts the bar at the area's
            // centre.
            pos.y = scrollView.touchArea.center.y + scrollView.touchArea.size.y / 2 - (touchPosition.y - minPosition.y) * scrollView.touchArea.size.y / (maxPosition.y - minPosition.y);
            verticalBar.transform.localPosition = pos;
        }
        if (horizontalBar != null)
        {
            Vector3 pos = horizontalBar.transform.localPosition;
            // At maxPosition.x the bar sits at the area's left edge and at minPosition.x at its
            // right edge.
            pos.x = scrollView.touchArea.center.x - scrollView.touchArea.size.x / 2 - (touchPosition.x - maxPosition.x) * scrollView.touchArea.size.x / (maxPosition.x - minPosition.x);
            horizontalBar.transform.localPosition = pos;
        }
    }

    #region 触发事件



    /// <summary>
    /// 手指按下事件
    /// </summary>
    public void OnFingerDown(Vector2 pos)
    {
        if (!enabled)
        {
            return;
        }
        // Inertia stops on every press, even one that misses this object.
        offsetSpeed = Vector3.zero;
        lastPosition = touchPosition;
        //如果碰的正好是这个物体，则触发触控
        if (IsTouchingThis(pos))
        {
            isup = false;
            hitted = true;

            moved = false;
            startPoint = pos;
            controlObjectStartPoint = touchPosition;
            // The tap replay starts only when SWMain reports touchArea as the object that was
            // touched.
            if (SWMain.touchObject == touchArea.gameObject)
            {
                StartCoroutine(InvokeTouchDown());
            }
        }
    }

    private bool IsTouchingThis(Vector2 pos)
    {
        // Cameras are tried from the end of Camera.allCameras backwards, each ray limited to that
        // camera's culling mask; true as soon as a first hit is touchArea's collider.
        for (int i = Camera.allCameras.Length - 1; i >= 0; i--)
        {
            ray = Camera.allCameras[i].ScreenPointToRay(pos);
            if (Physics.Raycast(ray, out hit, 99999, Camera.allCameras[i].cullingMask))
            {
                if (hit.transform.gameObject.GetComponent<BoxCollider>() == touchArea)
                {
                    return true;
                }
            }
        }
        return false;
    }

    IEnumerator InvokeTouchDown()
    {
        // After 0.1 s without a drag, touchArea is disabled and SWMain.touchObject cleared so the
        // replayed OnFingerDown at startPoint can reach whatever lies behind. If the finger is
        // already up, the up event is replayed 0.05 s later and the collider comes back at once;
        // otherwise it comes back after 0.1 s.
        yield return new WaitForSeconds(.1f);

        if (moved)
        {
            yield break;
        }
        touchArea.enabled = false;
        SWMain.touchObject = null;
        SWMain.sharedSWMain.OnFingerDown(startPoint);
        if (isup)
        {
            yield return new WaitForSeconds(.05f);
            SWMain.sharedSWMain.OnFingerUp(startPoint);
        }
        if (isup)
        {
            try
            {
                EnableBoxCollider();
            }
            catch
            {
            }
        }
        else
        {
            Invoke("EnableBoxCollider", 0.1f);
        }
    }

    void EnableBoxCollider()
    {
        touchArea.enabled = true;
    }

    /// <summary>
    /// 手指抬起事件
    /// </summary>
    public void OnFingerUp(Vector2 pos)
    {
        if (!enabled)
        {
            return;
        }
        // The release velocity is the last drag step, the position minus where it was before the
        // latest move.
        offsetSpeed = touchPosition - lastPosition;
        isup = true;
        hitted = false;

        //触发事件
        if (moved)
        {
            // After a drag the collider returns 0.1 s later, after a tap at once.
            Invoke("EnableBoxCollider", 0.1f);
        }
        else
        {
            EnableBoxCollider();
        }

        //在分页模式下处理翻页逻辑
        if (pagingEnabled)
        {
            Vector3 offset = touchPosition - origianlPosition;
            int oldPage = _currentPage;
            // Rounds to the nearest page, then a flick faster than 5 units per frame pushes one
            // page on; e.g. pageSize.x 10 and offset.x -13 give 1.3, rounded to 1, and with
            // offsetSpeed.x -6 and a fraction of 0.3 the page becomes 2.
            _currentPage = (int)Mathf.Round(-offset.x / pageSize.x);
            if (offsetSpeed.x < -5 && (-offset.x / pageSize.x) % 1f <= 0.5f)
            {
                _currentPage++;
            }

            if (offsetSpeed.x > 5 && (-offset.x / pageSize.x) % 1f > 0.5f)
            {
                _currentPage--;
            }
            if (_currentPage < 0)
            {
                _currentPage = 0;
            }
            else if (_currentPage > totalPageCount - 1)
            {
                _currentPage = totalPageCount - 1;
            }


            // The snap animates the touchPosition property, so listeners follow it; the
            // PageControl update and the event, sent after 0.2 s, happen only when the page
            // changed.
            SWAnimator.DoAnimation(this, "touchPosition", origianlPosition + new Vector3(-_currentPage * pageSize.x, 0, 0), 0.3f, AnimatorEaseType.EaseOutCubic);
            if (oldPage != _currentPage)
            {
                UpdatePageControl();
                Invoke("SendPageChangeEvent", 0.2f);
            }
        }
        if (scrollView != null)
        {
            if (scrollView.autoHide)
            {
                // With autoHide the bars fade 0.5 s after release.
                Invoke("FadeBar", 0.5f);
            }
        }
    }

    private void FadeBar()
    {
        if (verticalBar != null)
        {
            // Fades opacity from 1 to 0 over 0.1 s.
            SWAnimator.AlphaFadeFromTo(verticalBar, 1, 0, 0.1f, false, AnimatorEaseType.Linear);
        }
        if (horizontalBar != null)
        {
            SWAnimator.AlphaFadeFromTo(horizontalBar, 1, 0, 0.1f, false, AnimatorEaseType.Linear);
        }
    }

    private void SendPageChangeEvent()
    {
        if (scrollView)
        {
            // Sends the method named by pageChangeEvent to the ScrollView's target with the
            // ScrollView as argument; a target without that method is ignored.
            scrollView.target.SendMessage(scrollView.pageChangeEvent, scrollView, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 手指移动事件
    /// </summary>
    public void OnFingerMove(Vector2 pos)
    {
        // Moves count only after a press that hit this object.
        if (!hitted || !enabled)
        {
            return;
        }
        // Travel beyond 5 screen pixels from the press marks a drag, which stops the pending tap
        // replay in InvokeTouchDown.
        if (Vector2.Distance(startPoint, pos) > 5)
        {
            moved = true;
        }

        Vector3 movement = new Vector3(0, 0, 0);

        //计算手指移动距离
        if (controlType == ControlType.MoveHorizontal)
        {
            // The position is rebuilt from the press point on each event: finger travel in pixels
            // times _finalMoveSpeed, subtracted from controlObjectStartPoint. When the content is
            // already past a bound, 0.8 of that overshoot is taken back, so held steady the
            // overshoot settles at about 1/1.8 of what the finger alone would give.
            movement = new Vector3(startPoint.x - pos.x, 0, 0) * _finalMoveSpeed;
            if (touchPosition.x < minPosition.x)
            {
                movement.x -= (minPosition.x - touchPosition.x) * .8f;
            }
            else if (touchPosition.x > maxPosition.x)
            {
                movement.x += (touchPosition.x - maxPosition.x) * .8f;
            }
        }
        else if (controlType == ControlType.MoveVertical)
        {
            movement = new Vector3(0, startPoint.y - pos.y, 0) * _finalMoveSpeed;
            if (touchPosition.y < minPosition.y)
            {
                movement.y -= (minPosition.y - touchPosition.y) * .8f;
            }
            else if (touchPosition.y > maxPosition.y)
            {
                movement.y += (touchPosition.y - maxPosition.y) * .8f;
            }
        }
        else if (controlType == ControlType.MoveFree)
        {
            movement = new Vector3(startPoint.x - pos.x, startPoint.y - pos.y, 0) * _finalMoveSpeed;
            // In free mode an axis with no range in either direction does not move.
            if (moveLeftWidth == 0 && moveRightWidth == 0)
            {
                movement.x = 0;
            }
            if (moveUpHeight == 0 && moveDownHeight == 0)
            {
                movement.y = 0;
            }
            if (touchPosition.x < minPosition.x)
            {
                movement.x -= (minPosition.x - touchPosition.x) * .8f;
                
            }
            else if (touchPosition.x > maxPosition.x)
            {
                movement.x += (touchPosition.x - maxPosition.x) * .8f;
            }
            if (touchPosition.y < minPosition.y)
            {
                movement.y -= (minPosition.y - touchPosition.y) * .8f;
            }
            else if (touchPosition.y > maxPosition.y)
            {
                movement.y += (touchPosition.y - maxPosition.y) * .8f;
            }
        }
        // The position before this step is stored so OnFingerUp can take the last step as the
        // release velocity.
        lastPosition = touchPosition;
        touchPosition = controlObjectStartPoint - movement;
        if (verticalBar)
        {
            if (controlType == ControlType.MoveVertical || controlType == ControlType.MoveFree)
            {
                // Dragging cancels any fade in progress and shows the bar fully opaque again.
                ImageView imgView = verticalBar.GetComponent<ImageView>();
                SWAnimator.RemoveAnimation(imgView);
                imgView.opacity = 1;
            }
        }
        if (horizontalBar)
        {
            if (controlType == ControlType.MoveHorizontal || controlType == ControlType.MoveFree)
            {
                ImageView imgView = horizontalBar.GetComponent<ImageView>();
                SWAnimator.RemoveAnimation(imgView);
                imgView.opacity = 1;
            }
        }
    }
    #endregion
}
