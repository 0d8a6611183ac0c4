/*
 * Runs scene transitions in two ways: a stack of scenes loaded additively on top of each other
 * that can be pushed and popped, and full scene replacement with a fade or a slide. Push and pop
 * run as coroutines on SoundMgr's shared instance. They share four parallel ArrayLists of hidden
 * roots, cameras, scene names and show effects, which grow and shrink together. LoadScene makes a
 * persistent "CameraMask" object carrying a SceneMgr: fades tween a full-screen View's color
 * before ChangeScene loads the level, and push effects slide the camera past a screenshot in
 * Transition. SWMain.locked is set while a transition runs, and the changed flag blocks a second
 * LoadScene until DestoryMask.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneMgr : MonoBehaviour
{
    /// <summary>
    /// Component on the current CameraMask object; its coroutines and Invoke calls drive
    /// LoadScene's transitions.
    /// </summary>
    private static SceneMgr _sharedSceneMgr;
    /// <summary>
    /// Settings of the pending LoadScene, read later by ChangeScene, ShowScene and Transition.
    /// </summary>
    private static string _sceneName;
    private static float _duration;
    private static Holoville.HOTween.EaseType _easeType;
    /// <summary>
    /// Each LoadScene resets this to true; when false, ChangeScene skips ShowScene and the fade
    /// mask stays until ShowScene is called.
    /// </summary>
    public static bool shouldShowScene = true;
    public static ImageView maskImageView;
    /// <summary>
    /// True from LoadScene until DestoryMask; while set, further LoadScene calls return at once.
    /// </summary>
    private static bool changed;

    /// <summary>
    /// Entry i of each list belongs to the i-th push: the scene root it hid, that scene's camera,
    /// the pushed scene's name and its show effect.
    /// </summary>
    private static ArrayList pushSceneRoots;
    private static ArrayList pushSceneCameras;
    private static ArrayList sceneNames;
    private static ArrayList pushAnimations;

    public static void PushScene(string sceneName, SceneShowEffect sceneShowEffect = SceneShowEffect.None, float time = 0.3f)
    {
        SoundMgr.sharedSoundMgr.StartCoroutine(_PushSceneSync(sceneName, sceneShowEffect, time));
    }


    /// <summary>
    /// Same as PushScene but returns the coroutine so a caller can yield until the push finishes.
    /// </summary>
    public static UnityEngine.Coroutine PushSceneSync(string sceneName, SceneShowEffect sceneShowEffect = SceneShowEffect.None, float time = 0.3f)
    {
        return SoundMgr.sharedSoundMgr.StartCoroutine(_PushSceneSync(sceneName, sceneShowEffect, time));
    }

    /// <summary>
    /// The root to hide is the object named after the loaded level when the stack is empty,
    /// otherwise after the last pushed scene. It is renamed with a "_depth" suffix so the new
    /// scene's root does not clash by name; pushing from "Menu" at depth 0 renames it "Menu_0".
    /// </summary>
    private static IEnumerator _PushSceneSync(string sceneName, SceneShowEffect sceneShowEffect = SceneShowEffect.None, float time = 0.3f)
    {
        SWMain.locked = true;
        if (pushSceneRoots == null)
        {
            pushSceneRoots = new ArrayList();
            pushSceneCameras = new ArrayList();
            sceneNames = new ArrayList();
            pushAnimations = new ArrayList();
        }

        GameObject sceneRoot = null;
        if (sceneNames.Count == 0)
        {
            sceneRoot = GameObject.Find(Application.loadedLevelName);
        }
        else
        {
            sceneRoot = GameObject.Find((string)sceneNames[sceneNames.Count - 1]);
        }

        sceneRoot.name = sceneRoot.name + "_" + pushSceneRoots.Count;
        pushSceneRoots.Add(sceneRoot);
        pushSceneCameras.Add(Camera.main.gameObject);

        // Turns off SWMain on the old camera so only the new scene's SWMain stays active.
        Camera.main.GetComponent<SWMain>().enabled = false;

        Camera currentCamera = Camera.main;

        View v = View.Create("_MaskView");

        v.width = 9999;
        v.height = 9999;
        v.transform.localPosition = new Vector3(0, 0, -6900);
        v.backgroundColor = Color.clear;
        v.zOrder = 8000;
        // Moves the old root far back along z while the new scene loads.
        sceneRoot.transform.localPosition = new Vector3(0, 0, 10000);

        AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);

        // Polls roughly every 33 ms until loading reports 0.9 progress.
        while (async.progress < 0.9f)
        {
            yield return new WaitForSeconds(0.033f);
        }

        yield return new WaitForSeconds(0.1f);
        currentCamera.enabled = false;
        sceneNames.Add(sceneName);
        pushAnimations.Add(sceneShowEffect);
        Transform newSceneRoot = GameObject.Find(sceneName).transform.FindChild("root");
        // Screen pixels spanned by one world unit, so Screen.width / pixel is the screen width in
        // world units. Example: 100 px per unit on a 1000 px wide screen gives an offset of 10
        // units.
        float pixel = Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)).x - Camera.main.WorldToScreenPoint(Vector3.zero).x;

        // The new root starts one screen away on the chosen side, and the MoveTo tween slides it
        // to the origin.
        if (sceneShowEffect == SceneShowEffect.MoveInFromBottom)
        {
            newSceneRoot.transform.localPosition = new Vector3(0, -Screen.height / pixel, 0);
        }
        else if (sceneShowEffect == SceneShowEffect.MoveInFromLeft)
        {
            newSceneRoot.transform.localPosition = new Vector3(-Screen.width / pixel, 0, 0);
        }
        else if (sceneShowEffect == SceneShowEffect.MoveInFromRight)
        {
            newSceneRoot.transform.localPosition = new Vector3(Screen.width / pixel, 0, 0);
        }
        else if (sceneShowEffect == SceneShowEffect.MoveInFromTop)
        {
            newSceneRoot.transform.localPosition = new Vector3(0, Screen.height / pixel, 0);
        }

        if (sceneShowEffect != SceneShowEffect.None)
        {
            SWAnimator.MoveTo(newSceneRoot, new Vector3(0, 0, 0), time, AnimatorEaseType.AnimationCurve);
        }

        GameObject.DestroyImmediate(v.gameObject);
        yield return new WaitForSeconds(time);
        // The hidden scene is scaled to zero rather than destroyed so PopScene can bring it back.
        sceneRoot.transform.localScale = Vector3.zero;

        SWMain.locked = false;
    }

    /// <summary>
    /// Needs at least one earlier push, since it reads the last scene name.
    /// </summary>
    public static void PopScene(float time = 0.3f)
    {
        SoundMgr.sharedSoundMgr.StartCoroutine(DestroyLatter(GameObject.Find((string)sceneNames[sceneNames.Count - 1]), time));
    }

    /// <summary>
    /// Pops all four lists together, re-enables the previous camera and its SWMain, then slides the
    /// popped scene out the way it came in and destroys it. The suffix is stripped using the new
    /// count, so "Menu_0" becomes "Menu" again.
    /// </summary>
    private static IEnumerator DestroyLatter(GameObject go, float time)
    {
        SWMain.locked = true;
        SceneShowEffect sceneShowEffect = (SceneShowEffect)pushAnimations[pushAnimations.Count - 1];
        pushAnimations.RemoveAt(pushAnimations.Count - 1);
        GameObject currentScene = null;
        if (pushSceneRoots.Count > 0)
        {
            sceneNames.RemoveAt(sceneNames.Count - 1);
            currentScene = (GameObject)pushSceneRoots[pushSceneRoots.Count - 1];
            currentScene.transform.localScale = Vector3.one;
            pushSceneRoots.RemoveAt(pushSceneRoots.Count - 1);
            currentScene.name = currentScene.name.Substring(0, currentScene.name.LastIndexOf("_" + pushSceneRoots.Count));

            GameObject preCamera = (GameObject)pushSceneCameras[pushSceneCameras.Count - 1];
            preCamera.GetComponent<Camera>().enabled = true;
            preCamera.GetComponent<SWMain>().enabled = true;
            pushSceneCameras.RemoveAt(pushSceneCameras.Count - 1);
        }

        // The target is the same offset the push started from, so the slide plays in reverse.
        Vector3 finalPos = Vector3.zero;
        float pixel = Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)).x - Camera.main.WorldToScreenPoint(Vector3.zero).x;

        if (sceneShowEffect == SceneShowEffect.MoveInFromBottom)
        {
            finalPos = new Vector3(0, -Screen.height / pixel, 0);
        }
        else if (sceneShowEffect == SceneShowEffect.MoveInFromLeft)
        {
            finalPos = new Vector3(-Screen.width / pixel, 0, 0);
        }
        else if (sceneShowEffect == SceneShowEffect.MoveInFromRight)
        {
            finalPos = new Vector3(Screen.width / pixel, 0, 0);
        }
        else if (sceneShowEffect == SceneShowEffect.MoveInFromTop)
        {
            finalPos = new Vector3(0, Screen.height / pixel, 0);
        }

        if (sceneShowEffect != SceneShowEffect.None)
        {
            SWAnimator.MoveTo(go.transform.FindChild("root"), finalPos, time, AnimatorEaseType.AnimationCurve);
            yield return new WaitForSeconds(time);
        }
        // Undoes the z shift the push applied to the restored scene.
        currentScene.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.zero;

        yield return new WaitForSeconds(0.05f);
        GameObject.DestroyImmediate(go);
        // Frees assets that the destroyed scene no longer references.
        Resources.UnloadUnusedAssets();
        SWMain.locked = false;
    }

    /// <summary>
    /// Ignored while another LoadScene is in progress. The ease type is converted to HOTween's
    /// EaseType by a numeric cast.
    /// </summary>
    public static void LoadScene(string sceneName, SceneChageEffect sceneChageEffect = SceneChageEffect.TurnBlack, float duration = 0.4f, AnimatorEaseType easeType = AnimatorEaseType.EaseOutCubic)
    {
        if (changed)
            return;

        shouldShowScene = true;

        SoundMgr.fgSoundSource.pitch = 1;
        SoundMgr.bgSoundSource.pitch = 1;

        SWMain.locked = true;

        changed = true;

        // Removes any mask object left over from an earlier transition.
        if (_sharedSceneMgr != null)
        {
            UnityEngine.Object.Destroy(_sharedSceneMgr.gameObject);
        }

        GameObject sceneMgrObject = new GameObject();

        sceneMgrObject.name = "CameraMask";
        _sharedSceneMgr = sceneMgrObject.AddComponent<SceneMgr>();

        _sceneName = sceneName;
        _duration = duration;
        _easeType = (Holoville.HOTween.EaseType)easeType;

        // Fade path: a huge View starts fully transparent in the chosen color and is tweened to
        // opaque black or white.
        if (sceneChageEffect == SceneChageEffect.TurnBlack || sceneChageEffect == SceneChageEffect.TurnWhite)
        {
            View maskView = sceneMgrObject.AddComponent<View>();
            maskView.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("Swift/PureColorCamera");

            maskView.width = 99999;
            maskView.height = 99999;
            maskView.UpdateMesh(true);

            if (sceneChageEffect == SceneChageEffect.TurnBlack)
            {
                maskView.backgroundColor = new Color(0f, 0f, 0f, 0f);
            }
            else if (sceneChageEffect == SceneChageEffect.TurnWhite)
            {
                maskView.backgroundColor = new Color(1, 1, 1, 0);
            }
            // One unit in front of the main camera along z, so the mask covers the view.
            sceneMgrObject.transform.localPosition = new Vector3(0, 0, Camera.main.transform.position.z + 1f);

            Color endColor = Color.black;

            if (sceneChageEffect == SceneChageEffect.TurnBlack)
            {
                endColor = Color.black;
            }
            else if (sceneChageEffect == SceneChageEffect.TurnWhite)
            {
                endColor = Color.white;
            }

            TweenParms tweenParms = new TweenParms();
            tweenParms.Prop("backgroundColor", endColor);

            if (_easeType != Holoville.HOTween.EaseType.Linear)
            {
                tweenParms.Ease(_easeType);
            }

            HOTween.To(maskView, duration, tweenParms);
            // The fade duration doubles as the delay before the new scene may activate.
            _sharedSceneMgr.StartCoroutine("ChangeScene", duration);
        }
        else if (sceneChageEffect == SceneChageEffect.PushInFromLeft || sceneChageEffect == SceneChageEffect.PushInFromRight || sceneChageEffect == SceneChageEffect.PushInFromTop || sceneChageEffect == SceneChageEffect.PushInFromBottom || sceneChageEffect == SceneChageEffect.None)
        {
            ImageView maskView = sceneMgrObject.AddComponent<ImageView>();
            maskImageView = maskView;
            // Kept hidden until Transition has a screenshot to show on it.
            maskView.GetComponent<Renderer>().enabled = false;
            _sharedSceneMgr.StartCoroutine("Transition", sceneChageEffect);
        }

        // Lets the mask survive the level load so it can cover the switch and then reveal the new
        // scene.
        UnityEngine.Object.DontDestroyOnLoad(sceneMgrObject);
    }

    /// <summary>
    /// Loading starts at once, but activation is held until the fade has covered the screen and
    /// progress reaches 0.9. Running animations are then cleared, and ShowScene runs only after the
    /// load is done.
    /// </summary>
    private IEnumerator ChangeScene(float delay)
    {
        AsyncOperation async = Application.LoadLevelAsync(_sceneName);
        async.allowSceneActivation = false;
        yield return new WaitForSeconds(delay);
        while (async.progress < 0.9f)
        {
            yield return new WaitForSeconds(0.033f);
        }

        SWAnimator.RemoveAllAnimation();
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.033f);
        }

        if (shouldShowScene)
            ShowScene(_duration);

        yield break;
    }

    /// <summary>
    /// Fades the mask back to transparent and calls DestoryMask 0.1 s after the fade ends; any
    /// exception is swallowed.
    /// </summary>
    public static void ShowScene(float duration = 0.3f)
    {
        try
        {
            View v = _sharedSceneMgr.gameObject.GetComponent<View>();
            TweenParms tweenParms = new TweenParms();
            tweenParms.Prop("backgroundColor", new Color(0f, 0f, 0f, 0f));

            if (_easeType != Holoville.HOTween.EaseType.Linear)
            {
                tweenParms.Ease(_easeType);
            }

            HOTween.To(v, duration, tweenParms);
            _sharedSceneMgr.Invoke("DestoryMask", duration + 0.1f);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Ends a transition: unlocks SWMain, lets LoadScene run again and destroys the mask object.
    /// </summary>
    private void DestoryMask()
    {
        SWMain.locked = false;
        changed = false;
        UnityEngine.Object.Destroy(_sharedSceneMgr.gameObject);
        _sharedSceneMgr = null;
    }

    /// <summary>
    /// Waiting for end of frame lets ReadPixels capture the fully rendered old scene, which then
    /// becomes the ImageView's texture.
    /// </summary>
    private IEnumerator Transition(SceneChageEffect effect)
    {
        ImageView mask = _sharedSceneMgr.GetComponent<ImageView>();
        int width = Camera.main.pixelWidth;
        int height = Camera.main.pixelHeight;

        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // Pixel width times world units per pixel (2·orthographicSize/pixelHeight). Example:
        // 1920×1080 with size 5 gives height 10 and width round(17.78) = 18.
        mask.width = (int)Mathf.Round(Camera.main.pixelWidth * 2f * Camera.main.orthographicSize / Camera.main.pixelHeight);
        mask.height = (int)Mathf.Round(Camera.main.orthographicSize * 2f);
        mask.UpdateMesh(true);

        mask.texture = tex;
        mask.GetComponent<Renderer>().enabled = true;

        // The camera starts one view width or height away, opposite the push direction; tweening
        // it back to the origin brings the new scene in from the named side.
        if (effect == SceneChageEffect.PushInFromRight)
        {
            SWMain.initCameraPosition = new Vector3(-mask.width, 0, -7000);
        }
        else if (effect == SceneChageEffect.PushInFromLeft)
        {
            SWMain.initCameraPosition = new Vector3(mask.width, 0, -7000);
        }
        else if (effect == SceneChageEffect.PushInFromTop)
        {
            SWMain.initCameraPosition = new Vector3(0, -mask.height, -7000);
        }
        else if (effect == SceneChageEffect.PushInFromBottom)
        {
            SWMain.initCameraPosition = new Vector3(0, mask.height, -7000);
        }
        else if (effect == SceneChageEffect.None)
        {
            SWMain.initCameraPosition = new Vector3(0, 0, -7000);
        }

        // The mask is placed at the camera's start x and y, 1000 units ahead, so the snapshot
        // fills the view while the level loads.
        mask.transform.position = new Vector3(SWMain.initCameraPosition.x, SWMain.initCameraPosition.y, Camera.main.transform.position.z + 1000f);

        mask.GetComponent<Renderer>().enabled = true;
        Camera.main.transform.position = SWMain.initCameraPosition;

        AsyncOperation async = Application.LoadLevelAsync(_sceneName);
        yield return async;

        TweenParms parms = new TweenParms();
        parms.Prop("position", new Vector3(0f, 0f, -7000));

        if (_easeType != Holoville.HOTween.EaseType.Linear)
        {
            parms.Ease(_easeType);
        }

        // Slides the camera to the origin, then removes the mask and the snapshot texture 0.1 s
        // after the tween ends.
        HOTween.To(Camera.main.transform, _duration, parms);
        this.Invoke("DestoryMask", _duration + 0.1f);
        UnityEngine.Object.Destroy(tex, _duration + 0.1f);
        yield break;
    }
}
