/*
 * Wraps HOTween in static helpers that animate Unity transforms and UI components by property
 * name. Each Move, Scale, Rotate, Fade and Bezier overload resolves its target down to a
 * Transform: by name through GameObject.Find, or from a GameObject or MonoBehaviour. The Transform
 * overload then calls DoAnimation or DoAnimationFrom, which build TweenParms and start a tween.
 * Repeating animations are built as a looping Sequence that can be bound to a GameObject through
 * an SWAnimatorCleaner, which schedules its own destruction and kills the sequence when destroyed.
 * Removal helpers kill tweens per object, per GameObject with its components, or globally.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Reflection;

public class SWAnimator : ScriptableObject
{

  /// <summary>
  /// Backing field for the lazily created shared instance; it stays null until sharedAnimator is
  /// first read.
  /// </summary>
  static SWAnimator _swanimator;

  public static SWAnimator sharedAnimator
  {
    get
    {
      // ScriptableObject types must come from CreateInstance rather than new; Unity's null check
      // is also true for a destroyed instance, so a destroyed one is recreated on the next read.
      if (_swanimator == null)
      {
        _swanimator = (SWAnimator)CreateInstance(typeof(SWAnimator));
      }

      return _swanimator;
    }
  }

  /// <summary>
  /// Tweens the member named p on target from its current value to v over duration seconds and
  /// returns the running Tweener. p must name a member HOTween can tween on target's type, and v
  /// must match that member's type.
  /// </summary>
  public static Tweener DoAnimation(object target, string p, object v, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    TweenParms parms = new TweenParms();
    parms.Prop(p, v);
    // AnimationCurve marks that no ease is set, so HOTween's default applies. Any other value is
    // cast to EaseType by its underlying number, so the two enums must keep matching values.
    if (easeType != AnimatorEaseType.AnimationCurve)
    {

      parms.Ease((EaseType)easeType);
    }
    return HOTween.To(target, duration, parms);
  }

  /// <summary>
  /// Same as DoAnimation but through HOTween.From: target jumps to v and tweens back to the value
  /// it held when the call was made.
  /// </summary>
  public static Tweener DoAnimationFrom(object target, string p, object v, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    TweenParms parms = new TweenParms();
    parms.Prop(p, v);
    if (easeType != AnimatorEaseType.AnimationCurve)
    {

      parms.Ease((EaseType)easeType);
    }
    return HOTween.From(target, duration, parms);
  }

  /// <summary>
  /// Plays p from fromValue to toValue and back as one Sequence, restarted loops times. Reflection
  /// writes fromValue first so the first leg starts there. p must be a public property, because
  /// GetProperty finds no fields; otherwise objectProperty is null and SetValue throws.
  /// </summary>
  public static Sequence DoRepeatAnimation(object target, GameObject bindGameObject, string p, object fromValue, object toValue, float duration = 0.3f, int loops = 1, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    System.Type objectType = target.GetType();
    PropertyInfo objectProperty = objectType.GetProperty(p);
    objectProperty.SetValue(target, fromValue, null);
    TweenParms parms = new TweenParms();
    parms.Prop(p, toValue);
    if (easeType != AnimatorEaseType.AnimationCurve)
    {

      parms.Ease((EaseType)easeType);
    }

    // The return leg targets fromValue, so each loop ends where the next restart begins and the
    // repetition has no jump.
    TweenParms parmsI = new TweenParms();
    parmsI.Prop(p, fromValue);
    if (easeType != AnimatorEaseType.AnimationCurve)
    {

      parmsI.Ease((EaseType)easeType);
    }
    // Each loop covers both legs, so one loop lasts duration * 2.
    Sequence instance = new Sequence(new SequenceParms().Loops(loops, LoopType.Restart));
    instance.Append(HOTween.To(target, duration, parms));
    instance.Append(HOTween.To(target, duration, parmsI));

    instance.Play();

    // A bound GameObject gets a new cleaner on every call, timed to outlast all loops. For
    // duration 0.3 and loops 3, killTime is 0.3 * 2 * 3 = 1.8 seconds. The cleaner's OnDestroy
    // kills the sequence, so destroying the GameObject earlier stops it too.
    if (bindGameObject)
    {
      SWAnimatorCleaner cleaner = bindGameObject.AddComponent<SWAnimatorCleaner>();
      cleaner.sequence = instance;
      cleaner.killTime = duration * 2 * loops;
    }

    return instance;
  }


  /// <summary>
  /// Pulses the found object's localScale between Vector3.one and scale on every axis. The default
  /// 99999 loops at 0.3 seconds give a killTime of 59999.4 seconds. The object must exist, since go
  /// is dereferenced without a check.
  /// </summary>
  public static void DoRepeatScaleAnimation(string name, float scale, float duration = 0.3f, int times = 99999)
  {
    GameObject go = GameObject.Find(name);
    DoRepeatAnimation(go.transform, go, "localScale", Vector3.one, Vector3.one * scale, duration, times, AnimatorEaseType.AnimationCurve);
  }

  public static void DoRepeatScaleAnimation(Transform t, float scale, float duration = 0.3f, int times = 99999)
  {
    DoRepeatAnimation(t, t.gameObject, "localScale", Vector3.one, Vector3.one * scale, duration, times, AnimatorEaseType.AnimationCurve);
  }

  /// <summary>
  /// Tweens localPosition, so position is read in the parent's space, not in world space.
  /// </summary>
  public static void MoveTo(Transform targetTransform, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    DoAnimation(targetTransform, "localPosition", position, duration, easeType);
  }

  public static void MoveTo(string name, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveTo(GameObject.Find(name).transform, position, duration, easeType);
  }

  public static void MoveTo(GameObject gameObject, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveTo(gameObject.transform, position, duration, easeType);
  }

  public static void MoveTo(MonoBehaviour mono, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveTo(mono.transform, position, duration, easeType);
  }

  /// <summary>
  /// Snaps localPosition to position and tweens back to where the transform was at call time.
  /// </summary>
  public static void MoveFrom(Transform targetTransform, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    DoAnimationFrom(targetTransform, "localPosition", position, duration, easeType);
  }

  public static void MoveFrom(string name, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveFrom(GameObject.Find(name).transform, position, duration, easeType);
  }

  public static void MoveFrom(GameObject gameObject, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveFrom(gameObject.transform, position, duration, easeType);
  }

  public static void MoveFrom(MonoBehaviour mono, Vector3 position, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveFrom(mono.transform, position, duration, easeType);
  }

  public static void MoveBy(Transform targetTransform, Vector3 offset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    // The target is fixed from the position at call time, even if another tween is still moving
    // the transform. For example, localPosition (1,0,0) plus offset (0,2,0) tweens to (1,2,0).
    Vector3 position = targetTransform.localPosition + offset;
    DoAnimation(targetTransform, "localPosition", position, duration, easeType);
  }

  public static void MoveBy(string name, Vector3 offset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveBy(GameObject.Find(name).transform, offset, duration, easeType);
  }

  public static void MoveBy(GameObject gameObject, Vector3 offset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveBy(gameObject.transform, offset, duration, easeType);
  }

  public static void MoveBy(MonoBehaviour mono, Vector3 offset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    MoveBy(mono.transform, offset, duration, easeType);
  }

  /// <summary>
  /// Tweens localScale to an absolute value; ScaleBy instead adds to the current scale.
  /// </summary>
  public static void ScaleTo(Transform targetTransform, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve, int loops = 1)
  {
    DoAnimation(targetTransform, "localScale", scale, duration, easeType);
  }

  public static void ScaleTo(string name, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleTo(GameObject.Find(name).transform, scale, duration, easeType);
  }

  public static void ScaleTo(GameObject gameObject, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleTo(gameObject.transform, scale, duration, easeType);
  }

  public static void ScaleTo(MonoBehaviour mono, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleTo(mono.transform, scale, duration, easeType);
  }

  public static void ScaleBy(Transform targetTransform, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve, int loops = 1)
  {
    // Adds rather than multiplies: localScale (1,1,1) with scale (0.5,0.5,0) ends at (1.5,1.5,1).
    DoAnimation(targetTransform, "localScale", targetTransform.localScale + scale, duration, easeType);
  }

  public static void ScaleBy(string name, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleBy(GameObject.Find(name).transform, scale, duration, easeType);
  }

  public static void ScaleBy(GameObject gameObject, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleBy(gameObject.transform, scale, duration, easeType);
  }

  public static void ScaleBy(MonoBehaviour mono, Vector3 scale, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleBy(mono.transform, scale, duration, easeType);
  }

  public static void RotateTo(Transform targetTransform, Vector3 deg, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    // Euler angles are converted to a Quaternion target, so HOTween interpolates the rotation as a
    // whole rather than each angle separately.
    DoAnimation(targetTransform, "localRotation", Quaternion.Euler(deg), duration, easeType);
  }

  public static void RotateTo(string name, Vector3 deg, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    RotateTo(GameObject.Find(name).transform, deg, duration, easeType);
  }

  public static void RotateTo(GameObject gameObject, Vector3 deg, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    RotateTo(gameObject.transform, deg, duration, easeType);
  }

  public static void RotateTo(MonoBehaviour mono, Vector3 deg, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    RotateTo(mono.transform, deg, duration, easeType);
  }

  public static void RotateBy(Transform targetTransform, Vector3 degOffset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    // Multiplying on the right applies degOffset about the transform's own local axes after its
    // current rotation; the target is fixed at call time.
    Quaternion deg = targetTransform.localRotation * Quaternion.Euler(degOffset);
    DoAnimation(targetTransform, "localRotation", deg, duration, easeType);
  }

  public static void RotateBy(string name, Vector3 degOffset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve, int loops = 1)
  {
    RotateBy(GameObject.Find(name).transform, degOffset, duration, easeType);
  }

  public static void RotateBy(GameObject gameObject, Vector3 degOffset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve, int loops = 1)
  {
    RotateBy(gameObject.transform, degOffset, duration, easeType);
  }

  public static void RotateBy(MonoBehaviour mono, Vector3 degOffset, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve, int loops = 1)
  {
    RotateBy(mono.transform, degOffset, duration, easeType);
  }

  public static void ScaleUpIn(string name, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleUpIn(GameObject.Find(name).transform, duration, easeType);
  }

  public static void ScaleUpIn(GameObject gameObject, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    ScaleUpIn(gameObject.transform, duration, easeType);
  }

  /// <summary>
  /// Starts t at a scale of 0.01 on x and y, with z at 1, and tweens back to its scale at call
  /// time, so it grows from almost nothing.
  /// </summary>
  public static void ScaleUpIn(Transform t, float duration = .3f, AnimatorEaseType easeType = AnimatorEaseType.AnimationCurve)
  {
    TweenParms parms = new TweenParms();
    parms.Prop("localScale", new Vector3(.01f, .01f, 1));
    if (easeType != AnimatorEaseType.AnimationCurve)
    {

      parms.Ease((EaseType)easeType);
    }
    HOTween.From(t, duration, parms);
  }

  public static void RemoveAnimation(object ob)
  {
    // Kills every HOTween tween whose target is ob.
    HOTween.Kill(ob);
  }

  public static void RemoveAnimation(GameObject go)
  {
    // Tweens started here target components such as the Transform, ImageView, Button or Label
    // rather than the GameObject, so each component is killed in turn.
    HOTween.Kill(go);
    foreach (Component c in go.GetComponents<Component>())
    {
      HOTween.Kill(c);
    }
    // Only the first cleaner is found. Its sequence is killed and it is removed at once, so its
    // pending KillSelf invoke never runs.
    SWAnimatorCleaner cleaner = go.GetComponent<SWAnimatorCleaner>();
    if (cleaner != null)
    {
      HOTween.Kill(cleaner.sequence);
      MonoBehaviour.DestroyImmediate(cleaner);
    }


  }

  public static void RemoveAllAnimation()
  {
    // Stops every tween HOTween is running, including ones this class did not start.
    HOTween.Kill();
  }

  /// <summary>
  /// Fades each UI component through its own member: ImageView and Button through opacity, Label
  /// through the alpha of textColor. With changeChildren the search covers t and all its
  /// descendants, inactive ones included because of the true argument; otherwise only t's own
  /// components are faded. The default ease is Linear.
  /// </summary>
  public static void AlphaFadeTo(Transform t, float alphaValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {

    if (changeChildren == true)
    {

      ImageView[] images = t.GetComponentsInChildren<ImageView>(true);
      foreach (ImageView image in images)
      {
        // CUSTOM is kept as it is; every other mode is switched to RGBA_OPACITY before the tween.
        if (image.renderMode != RenderMode.RGBA_OPACITY && image.renderMode != RenderMode.CUSTOM)
        {
          image.renderMode = RenderMode.RGBA_OPACITY;
        }
        // An image without a texture still has its mode changed but gets no tween.
        if (image.texture != null)
        {
          DoAnimation(image, "opacity", alphaValue, duration, easeType);
        }
      }

      Button[] btns = t.GetComponentsInChildren<Button>(true);
      foreach (Button btn in btns)
      {
        if (btn.renderMode != RenderMode.RGBA_OPACITY && btn.renderMode != RenderMode.CUSTOM)
        {
          btn.renderMode = RenderMode.RGBA_OPACITY;
        }

        float to = alphaValue;

        // A disabled button with fadeWhenDisabled never fades above half opacity: alphaValue 1
        // becomes 0.5, while 0.3 stays 0.3.
        if (btn.fadeWhenDisabled && !btn.enabled && to > 0.5f)
        {
          to = 0.5f;
        }

        if (btn.texture != null)
        {
          DoAnimation(btn, "opacity", to, duration, easeType);
        }
      }

      Label[] lbls = t.GetComponentsInChildren<Label>(true);
      foreach (Label lbl in lbls)
      {
        // Color is a struct, so the copy is edited and tweened as a whole; only its alpha differs
        // from the current text color.
        Color c = lbl.textColor;
        c.a = alphaValue;
        DoAnimation(lbl, "textColor", c, duration, easeType);
      }
    }
    else
    {

      // Unlike the children branch, the render mode is set unconditionally and no texture check is
      // made.
      Button btn = t.GetComponent<Button>();

      if (btn)
      {

        btn.renderMode = RenderMode.RGBA_OPACITY;

        float to = alphaValue;

        if (btn.fadeWhenDisabled && !btn.enabled && to > 0.5f)
        {
          to = 0.5f;
        }

        DoAnimation(btn, "opacity", to, duration, easeType);
      }

      ImageView image = t.GetComponent<ImageView>();

      if (image)
      {
        image.renderMode = RenderMode.RGBA_OPACITY;
        DoAnimation(image, "opacity", alphaValue, duration, easeType);
      }

      Label lbl = t.GetComponent<Label>();
      if (lbl)
      {
        Color c = lbl.textColor;
        c.a = alphaValue;
        DoAnimation(lbl, "textColor", c, duration, easeType);
      }
    }

  }

  public static void AlphaFadeTo(GameObject go, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    AlphaFadeTo(go.transform, toValue, duration, changeChildren, easeType);
  }

  public static void AlphaFadeTo(MonoBehaviour mono, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    AlphaFadeTo(mono.transform, toValue, duration, changeChildren, easeType);
  }

  public static void AlphaFadeTo(string name, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    AlphaFadeTo(GameObject.Find(name).transform, toValue, duration, changeChildren, easeType);
  }

  public static void AlphaFadeFromTo(Transform t, float fromValue, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {

    // Sets the starting alpha directly on t's own Button, ImageView and Label so the fade visibly
    // begins at fromValue. Descendants are not reset even when changeChildren is true, so they
    // fade from their current alpha.
    Button btn = t.GetComponent<Button>();

    if (btn)
    {

      btn.renderMode = RenderMode.RGBA_OPACITY;
      btn.opacity = fromValue;
    }

    ImageView image = t.GetComponent<ImageView>();

    if (image)
    {
      image.renderMode = RenderMode.RGBA_OPACITY;
      image.opacity = fromValue;

    }

    Label lbl = t.GetComponent<Label>();
    if (lbl)
    {
      Color c = lbl.textColor;
      c.a = fromValue;
      lbl.textColor = c;
    }

    AlphaFadeTo(t, toValue, duration, changeChildren, easeType);
  }

  public static void AlphaFadeFromTo(GameObject t, float fromValue, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    AlphaFadeFromTo(t.transform, fromValue, toValue, duration, changeChildren, easeType);
  }

  public static void AlphaFadeFromTo(string name, float fromValue, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    AlphaFadeFromTo(GameObject.Find(name).transform, fromValue, toValue, duration, changeChildren, easeType);
  }

  public static void AlphaFadeFromTo(MonoBehaviour mono, float fromValue, float toValue, float duration = .3f, bool changeChildren = false, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    AlphaFadeFromTo(mono.transform, fromValue, toValue, duration, changeChildren, easeType);
  }

  public static void ZoomToPosition(Vector3 position, float zoomLevel, float duration = .3f)
  {
    GameObject objRoot = GameObject.Find("root");
    // Without an object named root the call does nothing.
    if (objRoot == null) return;

    // The target is root's position minus position, with z forced to 0. For example, root at
    // (0,0,0) and position (2,1,5) give a target of (-2,-1,0).
    Vector3 deltaV3 = objRoot.transform.position - position;

    // Position and scale use the same ease and duration, so they finish together.
    DoAnimation(objRoot.transform, "position", new Vector3(deltaV3.x, deltaV3.y, 0), duration, AnimatorEaseType.EaseInCubic);
    ScaleTo(objRoot, new Vector3(zoomLevel, zoomLevel, 1), duration, AnimatorEaseType.EaseInCubic);

  }

  /// <summary>
  /// Reverse of ZoomToPosition: root is snapped to the offset and zoomed state at once, then tweens
  /// back to its starting position and a scale of 1.
  /// </summary>
  public static void ZoomFromPosition(Vector3 position, float zoomLevel, float duration = .3f)
  {
    GameObject objRoot = GameObject.Find("root");
    if (objRoot == null) return;
    Vector3 from = objRoot.transform.position;

    Vector3 deltaV3 = from - position;

    objRoot.transform.position = new Vector3(deltaV3.x, deltaV3.y, 0);
    objRoot.transform.localScale = new Vector3(zoomLevel, zoomLevel, 1);

    // This tween uses HOTween's default ease, as does ScaleTo called without an ease type.
    HOTween.To(objRoot.transform, duration, "position", from);
    ScaleTo(objRoot, new Vector3(1, 1, 1), duration);

  }

  /// <summary>
  /// Exposes a tweenable time property so HOTween can drive a transform along a Bezier curve. Every
  /// set evaluates the curve at the new time and writes the point to localPosition or position, as
  /// chosen in the constructor.
  /// </summary>
  private class BezierManager
  {
    private Bezier currentBezier;
    private bool isLocal;
    private Transform currentTransfrom;
    private float _time = 0f;

    public BezierManager(Transform transform, Bezier bezier, bool isLocalPosition)
    {
      currentTransfrom = transform;
      isLocal = isLocalPosition;
      currentBezier = bezier;
    }

    public float time
    {
      get { return _time; }
      set
      {
        if (isLocal)
        {
          currentTransfrom.localPosition = currentBezier.GetPointAtTime(value);
        }
        else
        {
          currentTransfrom.position = currentBezier.GetPointAtTime(value);
        }

        _time = value;
      }
    }
  }

  /// <summary>
  /// Call the specified GameObject to move    1 times according to one drawing
  /// </summary>
  /// <param name='moveTransform'>Move game object</param>
  /// <param name='fromPoint'>Starting point from coordinate</param>
  /// <param name='curePoint1'>Direction of two control coordinates</param>
  /// <param name='curePoint2'>Coordinates of the end to 2 control, this direction also means the arrival of the coordinates</param>
  /// <param name='toPoint'>Ending coordinates</param>
  /// <param name='duration'>Period of action</param>
  /// <param name='isLocalPosition'>Is use the localPosition , otherwise use the position</param>
  /// <param name='easeType'>Animation curve</param>
  /// <remarks>
  /// <code>
  ///       Call Bezier in this way:
  ///       Bezier(object, startPos, contrlPos, contrlPos2, endPos, isLocal);
  /// </code>
  /// </remarks>
  public static void Bezier(Transform moveTransform, Vector3 fromPoint, Vector3 curePoint1, Vector3 curePoint2, Vector3 toPoint,
    float duration = 0.3f, bool isLocalPosition = true, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {
    // The tween targets bm, not the transform, so RemoveAnimation on the transform or its
    // GameObject does not stop it. Setting time to 0 first places the transform on the curve
    // before the tween runs time up to 1.
    BezierManager bm = new BezierManager(moveTransform, new Bezier(fromPoint, curePoint1, curePoint2, toPoint), isLocalPosition);
    bm.time = 0f;
    DoAnimation(bm, "time", 1f, duration, easeType);

  }

  public static void Bezier(GameObject moveObject, Vector3 fromPoint, Vector3 curePoint1, Vector3 curePoint2, Vector3 toPoint,
    float duration = 0.3f, bool isLocalPosition = true, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {

    Bezier(moveObject.transform, fromPoint, curePoint1, curePoint2, toPoint, duration, isLocalPosition, easeType);
  }

  public static void Bezier(string objectName, Vector3 fromPoint, Vector3 curePoint1, Vector3 curePoint2, Vector3 toPoint,
    float duration = 0.3f, bool isLocalPosition = true, AnimatorEaseType easeType = AnimatorEaseType.Linear)
  {

    GameObject moveObject = GameObject.Find(objectName);
    // Unlike most name-based overloads here, a missing object is ignored instead of dereferenced.
    if (moveObject == null) return;

    Bezier(moveObject.transform, fromPoint, curePoint1, curePoint2, toPoint, duration, isLocalPosition, easeType);
  }
}

/// <summary>
/// Performs operations such as cleanup.
/// </summary>
public class SWAnimatorCleaner : MonoBehaviour
{

  /// <summary>
  /// Write-only: each assignment schedules another KillSelf call after value seconds.
  /// </summary>
  public float killTime
  {
    set
    {
      Invoke("KillSelf", value);
    }
  }

  public Sequence sequence;

  /// <summary>
  /// Runs when the component is removed or its GameObject is destroyed, so a bound sequence stops
  /// with its owner.
  /// </summary>
  void OnDestroy()
  {
    if (sequence != null)
    {
      HOTween.Kill(sequence);
    }
  }

  /// <summary>
  /// Kills the self.
  /// </summary>
  void KillSelf()
  {
    // DestroyImmediate removes the component at once and runs OnDestroy, which kills the sequence.
    MonoBehaviour.DestroyImmediate(this);
  }
}
