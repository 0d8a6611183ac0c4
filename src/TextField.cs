/*
 * Runs a tappable text-input box built from a TextMesh, a BoxCollider and a renderer whose shared
 * material receives box, scroll and screen values. A tap (OnUp, or ShowKeyboard) makes this the
 * one static focused field, opens the platform touch keyboard, and starts a repeating UpdateText
 * poll and a ShowCursor blink coroutine. Each poll pushes the keyboard text through the text
 * setter, which applies placeholder, masking and shrink-to-fit or wrapping and truncation
 * (FitArea). When the keyboard closes, the poll clears focus, stops both loops and raises EditDone
 * and the optional SendMessage callback. Drags scroll the content through scrollOffset, with a
 * decaying glide after release.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
/// <summary>
/// Holds a start and end character index pair.
/// </summary>
public struct SelectRange{
	public int startIndex;
	public int endIndex;
	public SelectRange(int startIndex, int endIndex) {
		this.startIndex = startIndex;
		this.endIndex = endIndex;
	}
}

/// <summary>
/// Awake also runs in the editor, so UpdateMaterial creates the TextMesh, collider and material
/// while editing the scene.
/// </summary>
[ExecuteInEditMode]
public class TextField : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    FontShaderType _fontShaderType;

    [HideInInspector]
    public bool autoResizeText=false;
    [HideInInspector]
    public TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;
    [HideInInspector]
    public bool secure = false;
    [HideInInspector]
    public bool touchKeyboardVisible=false;
    [HideInInspector]
    public bool multiLine=false;

    [SerializeField] [HideInInspector]
    TextMesh _textMesh;

    /// <summary>
    /// Target object for the message sent when the keyboard closes; set by ShowKeyboard and may
    /// stay null.
    /// </summary>
    GameObject callBackGameObject;
    string callBackMethod;
    [HideInInspector]
    public bool autoCorrection = false;


    /// <summary>
    /// Static, so at most one TextField across all instances counts as focused, and all instances
    /// share one keyboard handle.
    /// </summary>
    static TextField focusedTextfield;
    static TouchScreenKeyboard touchScreenKeyboard;

    [HideInInspector]
    public bool trimTextWhenOverflow = false;
    bool blink;

    /// <summary>
    /// Reset by OnDown so the first OnMove after a press only records the position instead of
    /// scrolling by a delta from a stale _lastPosY.
    /// </summary>
    [HideInInspector]
    bool isMoved;




    [SerializeField] [HideInInspector]
    float moveStartY;

    [SerializeField] [HideInInspector]
    float _scrollOffset;

    /// <summary>
    /// Last drag delta; MoveAcceleration uses it as the starting glide speed.
    /// </summary>
    [HideInInspector]
    float moveOffset;

    [HideInInspector]
    [SerializeField]
    bool _editable = true;
    #region Events

    public delegate void BeginToEdit();
    public event BeginToEdit BeginToEditDelegate;

    public delegate void EditDone();
    public event EditDone EditDoneDelegate;

    public delegate void TextChanged();
    public event TextChanged TextChangedDelegate;

    #endregion

    #region NGUI style Properties


    /// <summary>
    /// An empty value means the field is in placeholder mode.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    string _text = "input text";

    public string placeHolder
    {
        get
        {
            return _placeHolder;
        }
        set
        {
            if (value == null)
            {
                value = string.Empty;
            }
            _placeHolder = value;
            // The placeholder is only written to the mesh while no real text is shown.
            if (isInPlaceHolder)
            {
                _textMesh.text = _placeHolder;
            }
        }
    }

    public TextAnchor textAnchor
    {
        get
        {
            return _textMesh.anchor;
        }

        set
        {
            // Offsets for the collider centre relative to the anchor point; for UpperLeft with the
            // default 350 by 70 box the centre becomes (175, -35).
            float offsetY = 0;
            float offsetX = 0;
            _textMesh.anchor = value;

            if (_textMesh.anchor == TextAnchor.UpperCenter || _textMesh.anchor == TextAnchor.UpperLeft || _textMesh.anchor == TextAnchor.UpperRight)
            {
                // _Rect gets the box's vertical extent relative to the anchor per row: (0,
                // -height) for upper anchors, (height/2, -height/2) for middle, (height, 0) for
                // lower.
                gameObject.GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(0, -height, 0f, 0f));
                moveStartY = 0f;
                offsetY = -height / 2;
            }
            else if (_textMesh.anchor == TextAnchor.MiddleLeft || _textMesh.anchor == TextAnchor.MiddleCenter || _textMesh.anchor == TextAnchor.MiddleRight)
            {
                // Middle anchors keep offsetY at 0 because the box is centred on the anchor
                // vertically.
                gameObject.GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(height / 2, -height / 2, 0f, 0f));
                moveStartY = -(GetComponent<Renderer>().bounds.size.y - height) / 2f;

                moveStartY = 0;
            }
            else if (_textMesh.anchor == TextAnchor.LowerLeft || _textMesh.anchor == TextAnchor.LowerCenter || _textMesh.anchor == TextAnchor.LowerRight)
            {
                gameObject.GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(height, 0, 0f, 0f));
                moveStartY = 0f;
                offsetY = height / 2;
            }

            // Left anchors shift the collider right by half the width and right anchors shift it
            // left; centre anchors leave offsetX at 0.
            if (_textMesh.anchor == TextAnchor.LowerLeft || _textMesh.anchor == TextAnchor.MiddleLeft || _textMesh.anchor == TextAnchor.UpperLeft)
            {
                _textMesh.alignment = TextAlignment.Left;
                offsetX = width / 2;
            }
            else if (_textMesh.anchor == TextAnchor.UpperRight || _textMesh.anchor == TextAnchor.MiddleRight || _textMesh.anchor == TextAnchor.LowerRight)
            {
                _textMesh.alignment = TextAlignment.Right;
                offsetX = -width / 2;
            }
            else
            {
                _textMesh.alignment = TextAlignment.Center;
            }

            gameObject.GetComponent<BoxCollider>().center = new Vector2(offsetX, offsetY);
            // Passes half of ProjectSettings.SceneHeight to the shader on every anchor refresh.
            gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_ScreenHeight", ProjectSettings.SceneHeight / 2f);
            // Reassigning re-clamps the offset against the current height and rewrites
            // _MoveYOffset with the new moveStartY.
            scrollOffset = scrollOffset;
            _textMesh.anchor = value;
        }
    }



    [SerializeField] [HideInInspector]
    float _characterSize=15;
    public float scrollOffset
    {
        get
        {
            return _scrollOffset;
        }
        set
        {
            // Scroll range is the rendered text height minus the box height: text 200 tall in a 70
            // box allows 0 to 130, and text shorter than the box pins the offset at 0.
            float maxh = GetComponent<Renderer>().bounds.size.y - height;
            if (maxh < 0)
            {
                maxh = 0;
            }
            if (value < 0)
            {
                value = 0;
            }
            else if (value > maxh)
            {
                value = maxh;
            }
            _scrollOffset = value;
            // The shader receives the clamped offset plus moveStartY.
            gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_MoveYOffset", value + moveStartY);
        }
    }


    public float width
    {
        get
        {
            return _width;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            // Needs a BoxCollider, which UpdateMaterial adds if none exists; the self-assignment
            // of textAnchor then recomputes collider centre and material rect for the new size.
            BoxCollider collider = gameObject.GetComponent<BoxCollider>();
            collider.size = new Vector3(value, collider.size.y, 0);
            _width = value;
            textAnchor = textAnchor;
        }
    }

    public float height
    {
        get
        {
            return _height;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            BoxCollider collider = gameObject.GetComponent<BoxCollider>();
            collider.size = new Vector3(collider.size.x, value, 0);
            _height = value;
            textAnchor = textAnchor;
        }
    }
    [HideInInspector]
    private float _lastPosY = -9999;
    public bool editable
    {
        get
        {
            return _editable;
        }
        set
        {
            // The collider is switched with the flag, so a non-editable field has no hit area.
            gameObject.GetComponent<Collider>().enabled = value;
            _editable = value;
        }
    }
    public float characterSize
    {
        get
        {
            return _characterSize;
        }
        set
        {
            _characterSize = value;
            // With auto-resize and a collider, FitSize picks the final mesh size from this base
            // value; otherwise the base value is used directly.
            if (autoResizeText && gameObject.GetComponent<Collider>())
            {
                FitSize(gameObject.GetComponent<BoxCollider>().size);
            }
            else
            {
                _textMesh.characterSize = value;
            }
        }
    }



    /// <summary>
    /// Placeholder mode whenever the stored text is null or empty.
    /// </summary>
    bool isInPlaceHolder
    {
        get
        {
            return string.IsNullOrEmpty(_text);
        }
    }

    public string text
    {
        get
        {
            return _text;
        }
        set
        {
            if (value == null)
            {
                value = string.Empty;
            }

            // Single-line fields drop every newline, including those typed on the keyboard.
            if (!multiLine)
            {
                value = value.Replace("\n", string.Empty);
            }

            // The change event fires only for a different value, and only when someone subscribed;
            // _text is set first so a handler reading text sees the new value.
            if (text != value)
            {
                if (TextChangedDelegate != null)
                {
                    _text = value;
                    TextChangedDelegate();
                }
            }

            _text = value;
            _textMesh.text = value;
			// Colour is reset on every assignment, then overridden when the placeholder is shown.
			_textMesh.color = textColor;
			
			if (isInPlaceHolder) {
				_textMesh.color = placeHolderTextColor;
				_textMesh.text = placeHolder;
			}

            // Each non-newline character becomes a bullet and newlines are kept, so "ab\nc" is
            // shown as two bullets, a line break and one bullet.
            if (secure)
            {
                if (!isInPlaceHolder)
                {
                    string hiddenString = string.Empty;
                    for (int i = 0; i < _text.Length; i++)
                    {
                        string a = text.Substring(i, 1);
                        if (a != "\n")
                        {
                            hiddenString += "•";
                        }
                        else
                        {
                            hiddenString += "\n";
                        }
                    }
                    _textMesh.text = hiddenString;
                }
            }


            // Keeps the displayed string without any cursor; ShowCursor and FitArea build on it.
            currentText = _textMesh.text;
            if (touchKeyboardVisible)
            {
                // Appends the same hidden cursor markup ShowCursor uses, so the text's measured
                // size matches whether the blink is on or off.
                _textMesh.text += "<color=#ffffff00>|</color>";
            }
            // Auto-resize shrinks characters; otherwise FitArea wraps or truncates, and
            // placeholder text is never passed to it.
            if (gameObject.GetComponent<Collider>() && autoResizeText)
            {
                FitSize(gameObject.GetComponent<BoxCollider>().size);
            }
            if (!autoResizeText && !isInPlaceHolder)
            {
                FitArea();
            }
        }
    }

    #endregion
    #region Runtime logics

    void Awake()
    {
        // Hides the keyboard's own input line on platforms that support it, leaving this field as
        // the visible editor.
        TouchScreenKeyboard.hideInput = true;
        // Forcing gives each instance a new material on Awake, so per-field _Rect and scroll
        // values don't leak between fields sharing one.
        UpdateMaterial(true);
        textAnchor = textAnchor;// refresh Anchor
    }
	/// <summary>
	/// The parameter shadows the component's gameObject property. If this field is already focused,
	/// OnUp returns at once, so the callback is stored but the keyboard is not reopened.
	/// </summary>
	public void ShowKeyboard(GameObject gameObject=null,string hideCallBack=null){
		callBackGameObject = gameObject;
		callBackMethod = hideCallBack;
		OnUp (Vector2.zero);// simulate onup action
	}
    #endregion

    #region Editor
    /// <summary>
    /// Finds or creates the TextMesh and collider, picks the shader for fontShaderType, and
    /// replaces the material when none exists, force is set or the shader differs.
    /// </summary>
    public void UpdateMaterial(bool force = false)
    {
        _textMesh = gameObject.GetComponent<TextMesh>();
        if (_textMesh == null)
        {
            _textMesh = gameObject.AddComponent<TextMesh>();
            _textMesh.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
            _textMesh.alignment = TextAlignment.Left;
            _textMesh.anchor = TextAnchor.UpperLeft;
            _textMesh.characterSize = 15;
            _textMesh.fontSize = 100;
        }

        BoxCollider collider = gameObject.GetComponent<BoxCollider>();
        if (!collider)
        {
            collider = gameObject.AddComponent<BoxCollider>();
            // A new collider takes the stored size with an upper-left centre, matching the
            // TextMesh defaults above.
            collider.size = new Vector3(width, height, 0);
            collider.center = new Vector3(width / 2, -height / 2, 0f);
        }

        Shader sha = null;
        if (fontShaderType == FontShaderType.Normal)
        {
            sha = Shader.Find("Swift/FontMask");
        }
        else if (fontShaderType == FontShaderType.Shadow)
        {
            sha = Shader.Find("Swift/FontShadowMask");
        }

        if (GetComponent<Renderer>().sharedMaterial == null || force)
        {
            GetComponent<Renderer>().sharedMaterial = new Material(sha);
        }
        else
        {
            if (GetComponent<Renderer>().sharedMaterial.shader != sha)
            {
                GetComponent<Renderer>().sharedMaterial = new Material(sha);
            }
        }
        // Copies the font's glyph texture, since the material here is not the font's own.
        GetComponent<Renderer>().sharedMaterial.mainTexture = _textMesh.font.material.mainTexture;
    }

    public FontShaderType fontShaderType
    {
        get
        {
            return _fontShaderType;
        }
        set
        {
            this._fontShaderType = value;
            // Rebuilds the material only if the selected shader differs from the current one.
            UpdateMaterial();
        }
    }

    public int fontSize
    {
        get
        {
            return this.GetComponent<TextMesh>().fontSize;
        }
        set
        {
            this.GetComponent<TextMesh>().fontSize = value;
        }
    }


    public Font font
    {
        get
        {
            return GetComponent<TextMesh>().font;
        }
        set
        {
            GetComponent<TextMesh>().font = value;
            // The glyph texture must follow the new font or the mesh would sample the old atlas.
            GetComponent<Renderer>().sharedMaterial.mainTexture = value.material.mainTexture;
        }
    }
    public Color textColor
    {
        get
        {
            return _textColor;
        }
        set
        {
            _textColor = value;
            // Text colour is applied only outside placeholder mode; the text setter reapplies it
            // later.
            if (!isInPlaceHolder)
            {
                _textMesh.color = value;
            }
        }
    }
    [HideInInspector]
    public Color cursorColor = Color.gray;
    [SerializeField] [HideInInspector]
    Color _placeHolderTextColor = Color.grey;
    [SerializeField] [HideInInspector]
    Color _textColor = Color.white;
    public Color placeHolderTextColor
    {
        get
        {
            return _placeHolderTextColor;
        }
        set
        {
            _placeHolderTextColor = value;
            if (isInPlaceHolder)
            {
                _textMesh.color = value;
            }
        }
    }

    /// <summary>
    /// Returns null when no object has that name; otherwise returns whatever GetComponent finds,
    /// which can also be null.
    /// </summary>
    public static TextField Find(string name)
    {
        GameObject obj = GameObject.Find(name);
        if (obj != null)
        {
            return obj.GetComponent<TextField>();
        }
        return null;
    }
    #endregion

    [SerializeField] [HideInInspector]
    float _width = 350;

    [SerializeField] [HideInInspector]
    float _height = 70;

    /// <summary>
    /// Display string after masking, wrapping and truncation, without cursor markup; _text keeps
    /// the full value.
    /// </summary>
    [SerializeField] [HideInInspector]
    string currentText = string.Empty;

    [SerializeField] [HideInInspector]
    string _placeHolder = string.Empty;










    /// <summary>
    /// A release outside the field focuses it just like a release inside.
    /// </summary>
    void OnUpOutSide(Vector2 pos)
    {
        OnUp(pos);
    }

    void OnUp(Vector2 pos)
    {
        // Repeated taps on the focused field do nothing, so the keyboard is not reopened.
        if (focusedTextfield == this)
        {
            return;
        }
        // Starts the scroll glide from the last drag delta.
        StartCoroutine("MoveAcceleration");

        // Switching fields stops the previous field's poll and blink and clears its keyboard flag;
        // its EditDone is not raised.
        if (focusedTextfield != this && focusedTextfield != null && TouchScreenKeyboard.visible)
        {
            focusedTextfield.CancelInvoke("UpdateText");
            focusedTextfield.StopCoroutine("ShowCursor");
            focusedTextfield.touchKeyboardVisible = false;
        }

        focusedTextfield = this;
        // Opens the keyboard seeded with the current text when this field's flag is off or the
        // system keyboard is hidden.
        if (!touchKeyboardVisible || !TouchScreenKeyboard.visible)
        {
            touchScreenKeyboard = TouchScreenKeyboard.Open(text, keyboardType, autoCorrection, multiLine, secure);
            touchKeyboardVisible = true;

            if (BeginToEditDelegate != null)
            {
                BeginToEditDelegate();
            }

            focusedTextfield.CancelInvoke("UpdateText");
            // Polls after 0.2 seconds, then every 0.025 seconds, 40 times a second.
            InvokeRepeating("UpdateText", 0.2f, 0.025f);
            // focusedTextfield is this field now, so these stop its own loops before restarting,
            // leaving one blink coroutine and one poll.
            focusedTextfield.StopCoroutine("ShowCursor");
            StartCoroutine("ShowCursor");
        }


    }
    /// <summary>
    /// Toggles every 0.5 seconds. With text it appends a visible or hidden cursor to currentText;
    /// in placeholder mode the first blink replaces the placeholder with the cursor alone, and
    /// later blinks swap between cursor markups.
    /// </summary>
    IEnumerator ShowCursor()
    {

        while (true)
        {
            blink = !blink;
            string visibleCursor = "<color=#" + TextureUtility.EncodeColor(cursorColor) + ">|</color>";
            string hiddenCursor = "<color=#ffffff00>|</color>";
            if (!isInPlaceHolder)
            {
                if (blink)
                {
                    _textMesh.text = currentText + visibleCursor;
                }
                else
                {
                    _textMesh.text = currentText + hiddenCursor;
                }
            }
            else
            {
                if (blink)
                {
                    _textMesh.text = visibleCursor;
                }
                else
                {
                    if (_textMesh.text.StartsWith(visibleCursor))
                    {
                        _textMesh.text = hiddenCursor;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// While the keyboard is up, each poll copies its text through the setter; once it is hidden,
    /// the field tears down its editing state.
    /// </summary>
    void UpdateText()
    {
        if (TouchScreenKeyboard.visible)
        {
            text = touchScreenKeyboard.text;
        }

        if (!TouchScreenKeyboard.visible)
        {
            // Clearing focus lets the next tap reopen the keyboard.
            focusedTextfield = null;
            StopCoroutine("ShowCursor");
            CancelInvoke("UpdateText");
            touchKeyboardVisible = false;
            if (EditDoneDelegate != null)
            {
                EditDoneDelegate();
            }
            if (callBackGameObject != null)
            {
                // DontRequireReceiver means no error when the target lacks the named method.
                callBackGameObject.SendMessage(callBackMethod, SendMessageOptions.DontRequireReceiver);
            }
        }
    }




    // Adjust string to size

    void FitArea()
    {
        // Starts from currentText and, when it overflows, rebuilds it one character at a time,
        // measuring renderer bounds after each; width and height are multiplied by lossyScale
        // because bounds are in world units.
        TextMesh tm = this._textMesh;
        string shown = currentText;
        tm.text = shown;

        if (GetComponent<Renderer>().bounds.size.x > width * transform.lossyScale.x || (GetComponent<Renderer>().bounds.size.y > ((height + 10f) * transform.lossyScale.y) && trimTextWhenOverflow))
        {
            tm.text = string.Empty;
            for (int i = 0; i < shown.Length; i++)
            {
                tm.text += shown[i];
                bool isNewLineTrimmed = false;
                if (GetComponent<Renderer>().bounds.size.x > width * transform.lossyScale.x)
                {
                    if (!multiLine)
                    {
                        try
                        {
                            // Single-line overflow replaces the last three characters with "..."
                            // and stops; the catch covers texts shorter than three characters,
                            // where Substring throws.
                            tm.text = tm.text.Substring(0, tm.text.Length - 3);
                            tm.text += "...";
                        }
                        catch
                        {

                        }
                        break;
                    }
                    else
                    {
                        // Multi-line word wrap: a space just added breaks before itself; otherwise
                        // the loop searches the current line backwards for a space and breaks
                        // there, so "hello worl" becomes "hello", a newline, then " worl"; with no
                        // space it breaks before the last character.
                        if (shown[i] == ' ')
                        {
                            tm.text = tm.text.Insert(tm.text.Length - 1, "\n");
                        }
                        else
                        {
                            bool inserted = false;
                            // Stops at index 1 or when the previous character is a newline, so
                            // only the current line is searched.
                            for (int j = tm.text.Length - 1; j > 0 && tm.text[j - 1] != '\n'; j--)
                            {
                                if (tm.text[j] == ' ')
                                {
                                    tm.text = tm.text.Insert(j, "\n");
                                    inserted = true;
                                    break;
                                }
                            }
                            if (!inserted)
                            {
                                tm.text = tm.text.Insert(tm.text.Length - 1, "\n");
                            }
                        }
                        isNewLineTrimmed = true;
                    }
                }
                // Vertical trimming allows a 10-unit margin; it cuts three characters plus a
                // newline just inserted, appends "...", and stops.
                if (trimTextWhenOverflow)
                {
                    if (GetComponent<Renderer>().bounds.size.y > (height + 10f) * transform.lossyScale.y)
                    {
                        try
                        {
                            tm.text = tm.text.Substring(0, tm.text.Length - 3);
                            if (isNewLineTrimmed)
                            {
                                tm.text = tm.text.Substring(0, tm.text.Length - 1);
                            }
                            tm.text += "...";
                        }
                        catch
                        {

                        }
                        break;
                    }
                }
            }
        }
        // The cursor follows the trimmed text, while _text keeps the full value.
        currentText = tm.text;
        if (touchKeyboardVisible)
        {
            _textMesh.text += "<color=#ffffff00>|</color>";
        }
    }
    /// <summary>
    /// Resets to the base size, measures, and scales down by the smaller ratio only when the text
    /// is larger than the box; 700 by 50 text in a 350 by 70 box gives ratios 0.5 and 1.4, so size
    /// 15 becomes 7.5. It never enlarges.
    /// </summary>
    public void FitSize(Vector2 size)
    {
        _textMesh.characterSize = _characterSize;
        Vector2 ratio = new Vector2(size.x / GetComponent<Renderer>().bounds.size.x, size.y / GetComponent<Renderer>().bounds.size.y);

        float minRatio = Mathf.Min(ratio.x, ratio.y);

        if (minRatio < 1)
        {
            _textMesh.characterSize = _characterSize * minRatio;
        }
    }

    /// <summary>
    /// A new press stops any glide and clears the delta.
    /// </summary>
    void OnDown(Vector2 pos)
    {
        moveOffset = 0;
        StopCoroutine("MoveAcceleration");
        isMoved = false;
    }




    /// <summary>
    /// Scrolls by the y change since the last move: 100 then 112 adds 12, clamped by scrollOffset.
    /// </summary>
    void OnMove(Vector2 pos)
    {
        if (isMoved)
        {
            moveOffset = pos.y - _lastPosY;
            scrollOffset += moveOffset;
        }
        _lastPosY = pos.y;
        isMoved = true;
    }

    /// <summary>
    /// Divides the speed by 1.2 every 0.01 seconds until it is at most 1; a delta of 12 runs 14
    /// steps and scrolls about 55 more units.
    /// </summary>
    IEnumerator MoveAcceleration()
    {
        while (Mathf.Abs(moveOffset) > 1f)
        {
            moveOffset /= 1.2f;
            scrollOffset += moveOffset;
            yield return new WaitForSeconds(0.01f);
        }

    }

}
