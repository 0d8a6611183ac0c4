/*
 * Sets up the main camera and routes single-finger touches to scene objects. Awake does one-time
 * app setup (screen kept awake, 60 fps target, a persistent SoundControl object, multi-touch off)
 * and sizes the camera, while Update feeds touch phases to OnFingerDown, OnFingerMove and
 * OnFingerUp. These pick the touched object by raycasting per camera and keep it, with the drag
 * state, in static fields shared between calls. The object then gets SendMessage calls such as
 * OnDown, OnMove and OnUp, and registered TouchMove views get scroll input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    /// <summary>
    /// 3D or 2D camera.
    /// </summary>
    [ExecuteInEditMode]
    public class SWMain : MonoBehaviour
    {

        /// <summary>
        /// Set in both the constructor and Awake, so it holds the most recently created instance.
        /// </summary>
        public static SWMain sharedSWMain = null;

        /// <summary>
        /// When true, Update ignores all touches.
        /// </summary>
        public static bool locked;
        /// <summary>
        /// Set once the finger has slid off the pressed object; on release it selects OnUpOutSide
        /// instead of OnUp.
        /// </summary>
        private bool isOut = false;
        [SerializeField]
        [HideInInspector]
        private bool _isOrthographic = true;
        [HideInInspector]
        public bool customSceneHeight = false;
        [HideInInspector]
        public float sceneHeight = ProjectSettings.SceneHeight;

        /// <summary>
        /// The setter also switches the Camera component, so the change applies at once.
        /// </summary>
        public bool isOrthographic
        {
            get
            {
                return _isOrthographic;
            }

            set
            {
                _isOrthographic = value;
                GetComponent<Camera>().orthographic = this.isOrthographic;
            }
        }

        [HideInInspector]
        public string _sceneName;

        /// <summary>
        /// Static, so Awake's one-time setup runs for the first instance per run only, across scene
        /// loads as well.
        /// </summary>
        private static bool created = false;

        [HideInInspector]
        public static GameObject touchObject;
        [HideInInspector]
        public static GameObject touchScrollView;

        [HideInInspector]
        public static Camera touchCamera;
        [HideInInspector]
        public static Vector2 touchPoint;
        /// <summary>
        /// Screen-pixel movement since the last touch event; e.g. from (100, 200) to (110, 195)
        /// gives (10, -5).
        /// </summary>
        [HideInInspector]
        public static Vector2 moveOffset;

        /// <summary>
        /// Grab offset in x and y from the finger's world point to the object, set when a draggable
        /// Button is pressed.
        /// </summary>
        [HideInInspector]
        public static Vector3 touchOffset;
        [HideInInspector]
        public static Button dragButton;

        [HideInInspector]
        public static bool alignmentEnabled;
        [HideInInspector]
        public static Vector3 initCameraPosition;

        static public System.Collections.ArrayList _cachedMaterial;

        /// <summary>
        /// TouchMove views that receive finger events; static, so registrations outlive the
        /// instance and the scene.
        /// </summary>
        private static System.Collections.ArrayList scrollAbleView;
        private Vector2 _moveLastPosition;

        /// <summary>
        /// Runs whenever Unity instantiates the component, before Awake, and resets the material
        /// cache each time.
        /// </summary>
        private SWMain()
        {
            sharedSWMain = this;
            _cachedMaterial = new System.Collections.ArrayList();
        }

        void Awake()
        {
            sharedSWMain = this;

            // Application.isPlaying keeps edit-mode runs from creating objects or changing app
            // settings.
            if (!created && Application.isPlaying)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                created = true;

                GameObject audioActionObject = new GameObject();
                audioActionObject.name = "SoundControl";
                //Dont Destroy when loading other scene.
                DontDestroyOnLoad(audioActionObject);
                Application.targetFrameRate = 60;
                audioActionObject.gameObject.AddComponent<SoundMgr>();
                audioActionObject.gameObject.AddComponent<AudioListener>();

                Input.multiTouchEnabled = false;
                initCameraPosition = new Vector3(0, 0, -7000);
            }

            if (scrollAbleView == null)
            {
                scrollAbleView = new System.Collections.ArrayList();
            }

            int cameraIndex;
            // Orthographic sort mode orders transparent objects along the view direction instead
            // of by distance to the camera, for every camera.
            for (cameraIndex = Camera.allCamerasCount - 1; cameraIndex >= 0; --cameraIndex)
            {
                Camera.allCameras[cameraIndex].transparencySortMode = TransparencySortMode.Orthographic;
            }

            //Init the main camera parameters
            SetupCamera();

            // Moves the orthographic main camera to initCameraPosition and then resets that field,
            // so a value set before the next SWMain wakes is used once.
            if (Application.isPlaying && Camera.main.orthographic)
            {
                Camera.main.transform.position = initCameraPosition;
                initCameraPosition = new Vector3(0, 0, -7000);
            }
        }

        void OnDestroy()
        {
            _cachedMaterial = null;
        }

        /// <summary>
        /// Orthographic size is half the visible height in world units; with customSceneHeight and
        /// sceneHeight 768 it is 384, giving a view 768 units tall.
        /// </summary>
        public void SetupCamera()
        {
            float halfHeight = ProjectSettings.SceneHeight / 2f;
            if (this.customSceneHeight)
            {
                halfHeight = this.sceneHeight / 2f;
            }

            Camera.main.orthographicSize = halfHeight;
            Camera.main.farClipPlane = 99999f;
        }

        /// <summary>
        /// Resets this object's own camera: orthographic at z -7000 with near plane 0, perspective
        /// at z -100 with near plane 0.01, both clearing to black. Its AudioListener is removed;
        /// Awake adds one to the persistent SoundControl object.
        /// </summary>
        public void InitCamera()
        {
            if (this.isOrthographic)
            {
                GetComponent<Camera>().nearClipPlane = 0f;
                GetComponent<Camera>().farClipPlane = 99999f;
                this.gameObject.transform.position = new Vector3(0, 0, -7000);
            }
            else
            {
                GetComponent<Camera>().nearClipPlane = 0.01f;
                GetComponent<Camera>().farClipPlane = 99999f;
                this.gameObject.transform.position = new Vector3(0, 0, -100);
            }

            this.gameObject.transform.rotation = Quaternion.identity;
            GetComponent<Camera>().orthographic = this.isOrthographic;
            GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
            GetComponent<Camera>().backgroundColor = Color.black;
            GameObject.DestroyImmediate(this.gameObject.GetComponent<AudioListener>());
        }

        void Update()
        {
            // track a single touch as a direction control.
            if (!locked && Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        {
                            OnFingerDown(touch.position);
                            break;
                        }

                    case TouchPhase.Moved:
                        {
                            OnFingerMove(touch.position);
                            break;
                        }

                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        {
                            OnFingerUp(touch.position);
                            break;
                        }
                }
            }
        }

        Ray ray;
        RaycastHit hit;

        /// <summary>
        /// Tests cameras from the last in Camera.allCameras to the first and stops at the first one
        /// under which anything is hit. Under each, a 3D ray limited to its culling mask and a 2D
        /// ray are cast, and the 2D hit wins when its z is smaller than the 3D hit's.
        /// </summary>
        public void OnFingerDown(Vector2 pos)
        {
            touchPoint = pos;
            int cameraIndex;

            for (cameraIndex = Camera.allCamerasCount - 1; cameraIndex >= 0; --cameraIndex)
            {
                // Reset each pass, so it is null after the loop when no camera hit anything.
                touchObject = null;
                ray = Camera.allCameras[cameraIndex].ScreenPointToRay(pos);

                if (Physics.Raycast(ray, out hit, 99999,
                    Camera.allCameras[cameraIndex].cullingMask))
                {
                    if (touchObject == null)
                        touchObject = hit.transform.gameObject;
                }

                //2D module GameObject Pick,each camera on runtime
                Vector2 farPos = Camera.allCameras[cameraIndex].ScreenToWorldPoint(pos);
                // The touch is converted to a world point and cast along +z; unlike the 3D cast,
                // no culling mask filters it.
                RaycastHit2D hit2D = Physics2D.Raycast(farPos, Vector3.forward, 99999f);
                if (hit2D.transform != null)
                {
                    if (touchObject == null)
                    {
                        touchObject = hit2D.transform.gameObject;
                    }
                    else if (touchObject.transform.position.z > hit2D.transform.gameObject.transform.position.z)
                    {
                        touchObject = hit2D.transform.gameObject;
                    }
                }

                if (touchObject != null)
                {
                    touchCamera = Camera.allCameras[cameraIndex];
                    dragButton = touchObject.GetComponent<Button>();
                    isOut = false;

                    if (dragButton != null)
                    {
                        if (!dragButton.dragable)
                        {
                            dragButton = null;
                        }
                        else
                        {
                            // Uses the object's distance from the camera so the finger maps into
                            // the object's plane; e.g. object x 50 and finger x 40 give
                            // touchOffset.x 10.
                            Vector3 tempTouchPoint = touchCamera.ScreenToWorldPoint(new Vector3(touchPoint.x, touchPoint.y, touchObject.transform.position.z - touchCamera.transform.position.z));
                            touchOffset = new Vector3(touchObject.transform.position.x - tempTouchPoint.x, touchObject.transform.position.y - tempTouchPoint.y, 0);
                            dragButton.SendMessage("DragStart", SendMessageOptions.DontRequireReceiver);
                        }
                    }

                    // Passes the screen position; DontRequireReceiver lets objects without an
                    // OnDown handler be touched without error.
                    touchObject.transform.SendMessage("OnDown", pos, SendMessageOptions.DontRequireReceiver);

                    break;
                }
            }

            // A TouchMove starts scrolling only when the picked object is its touchArea;
            // touchScrollView remembers it for the release.
            if (scrollAbleView != null)
            {
                foreach (TouchMove item in scrollAbleView)
                {
                    if (item.gameObject.activeInHierarchy && touchObject == item.touchArea.gameObject)
                    {
                        touchScrollView = touchObject;
                        item.OnFingerDown(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Release order: scroll views, then DragEnd, then BackAnimation and OnUp or OnUpOutSide on
        /// the pressed object.
        /// </summary>
        public void OnFingerUp(Vector2 pos)
        {
            touchPoint = pos;

            touchCamera = null;

            if (scrollAbleView != null)
            {
                foreach (TouchMove item in scrollAbleView)
                {
                    if (item.gameObject.activeInHierarchy && touchScrollView == item.touchArea.gameObject)
                    {
                        touchScrollView = null;
                        item.OnFingerUp(pos);
                    }
                }
            }

            if (dragButton != null)
                dragButton.SendMessage("DragEnd", SendMessageOptions.DontRequireReceiver);

            dragButton = null;

            if (touchObject != null)
            {
                GameObject go = touchObject;

                touchObject.SendMessage("BackAnimation", SendMessageOptions.DontRequireReceiver);
                touchObject.SendMessage(isOut ? "OnUpOutSide" : "OnUp", pos, SendMessageOptions.DontRequireReceiver);

                // Receivers may set touchObject themselves; it is cleared only if it still holds
                // the object released here.
                if (touchObject == go)
                    touchObject = null;
            }
        }

        public void OnFingerMove(Vector2 pos)
        {
            if (scrollAbleView != null)
            {
                foreach (TouchMove item in scrollAbleView)
                {
                    if (item.gameObject.activeInHierarchy && touchObject == item.touchArea.gameObject)
                    {
                        item.OnFingerMove(pos);
                    }
                }
            }

            moveOffset = pos - touchPoint;
            touchPoint = pos;

            if (touchObject == null)
                return;

            touchObject.SendMessage("OnMove", pos, SendMessageOptions.DontRequireReceiver);
            // During a drag the inside/outside test below is skipped, so no BackAnimation or
            // StartAnimation is sent.
            if (dragButton != null)
            {
                dragButton.SendMessage("DragMove", SendMessageOptions.DontRequireReceiver);
                return;
            }
            int i;
            // Re-picks under the finger as OnFingerDown does, to learn whether the finger is still
            // on the pressed object.
            for (i = Camera.allCamerasCount - 1; i >= 0; --i)
            {
                ray = Camera.allCameras[i].ScreenPointToRay(pos);
                GameObject go = null;

                if (Physics.Raycast(ray, out hit, 99999.0F, Camera.allCameras[i].cullingMask))
                {
                    go = hit.transform.gameObject;
                }

                //2D module GameObject Pick,each camera on runtime
                Vector2 farPos = Camera.allCameras[i].ScreenToWorldPoint(pos);
                RaycastHit2D hit2D = Physics2D.Raycast(farPos, Vector3.forward, 99999f);
                if (hit2D.transform != null)
                {
                    if (go == null)
                    {
                        go = hit2D.transform.gameObject;
                    }
                    else if (go.transform.position.z > hit2D.transform.gameObject.transform.position.z)
                    {
                        go = hit2D.transform.gameObject;
                    }
                }

                if (null != go)
                {
                    // BackAnimation on leaving and StartAnimation on returning are each sent once;
                    // isOut stops them repeating on every move.
                    if (go != touchObject)
                    {
                        if (isOut == false)
                        {
                            //the out
                            touchObject.SendMessage("BackAnimation", SendMessageOptions.DontRequireReceiver);
                            isOut = true;
                        }
                    }
                    else if (isOut)
                    {
                        touchObject.SendMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);
                        isOut = false;
                    }

                    touchObject.SendMessage("TouchMoveInside",
                                            SendMessageOptions.DontRequireReceiver);
                    break;
                }
                else if (isOut == false)
                {
                    // Nothing is hit under this camera, so the pressed object counts as left only
                    // if this camera renders its layer, e.g. layer 8 is bit 256 of the mask.
                    if (((1 << touchObject.layer) & Camera.allCameras[i].cullingMask) > 0)
                    {
                        touchObject.SendMessage("BackAnimation", SendMessageOptions.DontRequireReceiver);
                        isOut = true;
                    }
                }
                touchObject.SendMessage("TouchMoveOutside",
                                        SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Needs Awake to have run on some SWMain, since Awake creates the list.
        /// </summary>
        public void AddScrollableObject(TouchMove tm)
        {
            scrollAbleView.Add(tm);
        }

        /// <summary>
        /// Entries stay registered across scenes until removed here, and each forwarding loop reads
        /// every entry's gameObject.
        /// </summary>
        public void RemoveScrollableObject(TouchMove tm)
        {
            scrollAbleView.Remove(tm);
        }
    }
