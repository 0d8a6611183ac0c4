/*
 * Drives the app's input handling from scripted calls: world positions are converted to screen
 * pixels and fed into SWMain's finger down, move and up handlers, while a finger image is moved to
 * show where each touch lands. OnEnable builds that finger as a child ImageView and parks it far
 * off to the side. Helpers find buttons by name, compute their visual centre from anchorPoint and
 * size, and then either simulate touches through SWMain or send OnDown and OnUp messages straight
 * to the button. The finger is always placed at z = -5000 with a front render mode.
 */
using UnityEngine;

/// <summary>
/// 游戏测试工具模拟手指滑动效果
/// </summary>
public class Tester : MonoBehaviour
{

    public Texture2D fingerTexture;

    ImageView finger;

    void OnEnable()
    {
        // Only logs; the finger is still created, with a null texture.
        if (fingerTexture == null)
        {
            Debug.Log("FingerTexture Not set!");
        }

        // Keeps the tester, and with it the finger child, alive across scene loads.
        DontDestroyOnLoad(this);
        transform.position = Vector3.zero;
        finger = ImageView.Create("TEST_FINGER", fingerTexture, transform);
        finger.anchorPoint = new Vector2(0.1f, 0.92f);
        finger.SizeToFit(3);
        // Parked far off to the side until the first simulated touch moves it.
        finger.transform.localPosition = new Vector3(999999, 0, -5000);
        finger.renderMode = RenderMode.RGBA_FRONT;
    }

    public SWMain swmain
    {
        get { return SWMain.sharedSWMain; }
    }

    /// <summary>
    /// 按下
    /// </summary>
    protected void TouchDown(Vector3 pos)
    {
        UpdateFingerPosition(pos);
        swmain.OnFingerDown(ToScreenPos(pos));
        // Press feedback: the finger's localScale animates between 1 and 0.9 over 0.1 s.
        SWAnimator.DoRepeatAnimation(finger.transform, null, "localScale", Vector3.one, Vector3.one * .9f, 0.1f, 1, AnimatorEaseType.AnimationCurve);
    }


    /// <summary>
    /// 抬起
    /// </summary>
    protected void TouchUp(Vector3 pos)
    {
        UpdateFingerPosition(pos);
        swmain.OnFingerUp(ToScreenPos(pos));
    }

    /// <summary>
    /// 模拟手指移动
    /// </summary>
    protected void MoveTo(Vector3 pos)
    {
        UpdateFingerPosition(pos);
        swmain.OnFingerMove(ToScreenPos(pos));
    }

    /// <summary>
    /// 模拟点击按钮
    /// </summary>
    protected void HitButton(string buttonName)
    {
        Button button = Button.Find(buttonName);
        // A missing button goes to DisplayError and nothing is sent.
        if (!button)
        {
            DisplayError("Button(" + buttonName + ") not exist");
            return;
        }
        Vector3 center = GetButtonCenter(button);
        Debug.Log("Hit Button(" + buttonName + ") " + center);
        // Down and up at one point with no move between, so the handlers see a tap.
        TouchDown(center);
        TouchUp(center);
    }

    /// <summary>
    /// 模拟从一个按钮滑动到某处
    /// </summary>
    protected void DragButton(string buttonName, Vector3 to)
    {
        Button button = Button.Find(buttonName);
        if (!button)
        {
            DisplayError("Button(" + buttonName + ") not exist");
            return;
        }
        // Assigning to Vector2 drops z. The drag sends a single MoveTo straight to the target, so
        // handlers see one jump rather than a path.
        Vector2 center = GetButtonCenter(button);
        TouchDown(center);  //滑动信息
        MoveTo(to);
        TouchUp(to);
    }

    /// <summary>
    /// 直接调用按钮事件
    /// </summary>
    protected void CallButtonEvent(string buttonName)
    {
        Button button = Button.Find(buttonName);
        if (!button)
        {
            DisplayError("Button(" + buttonName + ") not exist");
            return;
        }
        Vector2 center = GetButtonCenter(button);
        UpdateFingerPosition(center);
        SWAnimator.DoRepeatAnimation(finger.transform, null, "localScale", Vector3.one, Vector3.one * .9f, 0.1f, 1, AnimatorEaseType.AnimationCurve);
        // Skips SWMain and any hit test; SendMessage calls OnDown and OnUp on the button's object
        // directly with the centre as argument.
        button.SendMessage("OnDown", center);
        button.SendMessage("OnUp", center);
    }

    protected Vector2 ToVec2(Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    private Vector2 ToScreenPos(Vector3 pos)
    {
        // Each coordinate is raised to at least 1 pixel, so points off the left or bottom edge
        // still land on screen, e.g. (-20, 300) becomes (1, 300).
        Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
        if (screenPos.x < 1)
        {
            screenPos.x = 1;
        }
        if (screenPos.y < 1)
        {
            screenPos.y = 1;
        }
        return screenPos;
    }

    protected Vector3 GetButtonCenter(Button bu)
    {

        // anchorPoint is the fraction of the size at which the transform sits, so moving by (0.5 -
        // anchor) times the size reaches the middle; e.g. anchor (0, 1), width 100, height 40
        // gives an offset of (+50, -20).
        Vector3 pos = bu.anchorPoint * -1 + new Vector2(.5f, .5f);
        pos.x = pos.x * bu.width;
        pos.y = pos.y * bu.height;
        Vector3 center = bu.transform.position;
        return new Vector3(center.x + pos.x, bu.transform.position.y + pos.y, bu.transform.position.z);
    }
    protected Vector3 GetImageViewCenter(ImageView imgView)
    {

        // Same centre calculation as GetButtonCenter, applied to an ImageView.
        Vector3 pos = imgView.anchorPoint * -1 + new Vector2(.5f, .5f);
        pos.x = pos.x * imgView.width;
        pos.y = pos.y * imgView.height;
        Vector3 center = imgView.transform.position;
        return new Vector3(center.x + pos.x, imgView.transform.position.y + pos.y, imgView.transform.position.z);
    }

    private void UpdateFingerPosition(Vector3 pos)
    {
        // Any input z is replaced so the finger keeps the depth set in OnEnable.
        pos.z = -5000;
        finger.transform.position = pos;
    }

    /// <summary>
    /// 执行断言判断，当条件不满足时，显示错误
    /// </summary>
    protected void Assert(bool condition, string errorTxt)
    {
        // A false condition is only passed to DisplayError; execution of the calling test
        // continues.
        if (!condition)
        {
            DisplayError(errorTxt);
        }
    }

    /// <summary>
    /// 显示通过
    /// </summary>
    protected void TestEnd()
    {
    }

    /// <summary>
    /// 显示错误
    /// </summary>
    private void DisplayError(string err)
    {

    }

    /// <summary>
    /// 隐藏游标
    /// </summary>
    protected void HideFinger()
    {
        // Moves the finger out of view by its local position rather than disabling it.
        finger.transform.localPosition = new Vector3(9999, 9999, 0);
    }
}
