/*
 * Draws an editable text field as one mesh of glyph quads cut from a font's texture atlas, and
 * edits it through the platform touch keyboard. Most property setters store a serialized value and
 * call RebuildMesh, which lays out the lines, records a caret stop per character in
 * characterPositions, appends a caret quad and then lets UpdateSelection paint highlights into
 * quads it left empty. Touch handlers map screen points to the nearest stop, drag-scroll through
 * scrollOffset with decaying momentum and open the keyboard, after which UpdateText polls it until
 * editing ends. The static focusedTextView marks which instance owns the keyboard.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// 上层ui使用
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TextView : MonoBehaviour
{
	/// <summary>
	/// Font textures are rebuilt after a font request is set up.
	/// </summary>
	/// <param name='changedFont'>
	/// Changed font.
	/// </param>
	void OnFontTextureRebuilt(Font changedFont)
	{
		// Font.textureRebuilt is a static event raised for any font, so only a rebuild of this
		// view's own atlas, which makes the stored glyph uvs stale, calls for a new mesh.
		if (changedFont != font)
			return;
		
		RebuildMesh();
	}
	
	/// <summary>
	/// The instance that most recently took the keyboard, or null after it exits; other instances
	/// compare against it in UpdateText to notice that they lost focus.
	/// </summary>
	private static TextView focusedTextView;
	
	/// <summary>
	/// __Internal binds these to native functions linked into the player build rather than to a
	/// separate library.
	/// </summary>
	[DllImport("__Internal", EntryPoint = "_setCursorIndex")]
	private static extern void _setCursorIndex(int index);
	
	[DllImport("__Internal", EntryPoint = "_getCursorIndex")]
	private static extern int _getCursorIndex();
	
	/// <summary>
	/// Called from ExitEditing and OnDestroy, and there only while this view holds focus.
	/// </summary>
	[DllImport("__Internal", EntryPoint = "_dismissKeyboard")]
	private static extern void _dismissKeyboard();
				
	/// <summary>
	/// Handle returned by TouchScreenKeyboard.Open; UpdateText reads its text and done/cancelled
	/// flags, and is only scheduled right after Open assigns it.
	/// </summary>
	private TouchScreenKeyboard touchScreenKeyboard;
	
    public delegate void BeginToEdit(TextView tv);
	/// <summary>
	/// Raised right after the keyboard opens, from OnUp or StartEditing.
	/// </summary>
	public event BeginToEdit beginToEditDelegate;
	
    public delegate void EditDone(TextView tv);
	/// <summary>
	/// Raised at the end of _ExitEditing, after the caret has been hidden and the mesh rebuilt.
	/// </summary>
	public event EditDone finishEditDelegate;
	
    public delegate void TextChanged(TextView tv);
	/// <summary>
	/// Raised by the text setter only on an actual change, after the rebuild, so handlers see the
	/// new layout.
	/// </summary>
	public event TextChanged textChangedDelegate;
	
    /// <summary>
    /// startIndex and endIndex index characterPositions, not raw text; UpdateSelection clamps
    /// endIndex in this stored field.
    /// </summary>
    private SelectRange _selectRange;
    /// <summary>
    /// Gets or sets the select range.
    /// </summary>
    /// <value>
    /// The select range.
    /// </value>
    public SelectRange selectRange {
        get {
            return this._selectRange;
        }
        set {
            this._selectRange = value;
            // Rebuilding is what redraws the highlight, since UpdateSelection runs at the end of
            // RebuildMesh.
            this.RebuildMesh();
        }
    }

    /// <summary>
    /// Passed to TouchScreenKeyboard.Open each time this view starts editing.
    /// </summary>
    [HideInInspector]
    public TouchScreenKeyboardType keyboardType;

    /// <summary>
    /// Index of the first of the caret quad's four colour entries in the current mesh, set by
    /// RebuildMesh so ShowCursor can blink by editing only those colours.
    /// </summary>
    private int cursorIndex;

    /// <summary>
    /// Set by the LongPressedCallBack invoke one second after a touch goes down; while true,
    /// dragging moves the caret instead of scrolling, and OnUp clears it.
    /// </summary>
    private bool isLongPress;
    /// <summary>
    /// True from when this view opens the keyboard until it exits or notices it lost focus;
    /// together with TouchScreenKeyboard.visible it keeps a second tap from reopening the keyboard.
    /// </summary>
    [HideInInspector]
    public bool touchKeyboardVisible = false;

    [HideInInspector]
    [SerializeField] private TextAlignment _textAlignment;
    /// <summary>
    /// RebuildMesh multiplies font pixel metrics by characterSize / 10, so the default 5.5 draws
    /// glyphs at 0.55 of their metric size.
    /// </summary>
    [HideInInspector] [SerializeField] private float _characterSize = 5.5f;
    /// <summary>
    /// Glyph metrics are fetched at this pixel size and then scaled by characterSize / 10, so both
    /// settings affect the drawn size.
    /// </summary>
    [SerializeField] [HideInInspector] private int _fontSize = 100;
    /// <summary>
    /// Vertical scroll in mesh units; the shader shifts by it through _MoveYOffset, so scrolling
    /// needs no rebuild.
    /// </summary>
    [SerializeField] [HideInInspector] private float _scrollOffset = 0;
    /// <summary>
    /// Added between lines on top of the scaled line height.
    /// </summary>
    [HideInInspector] [SerializeField] private float _lineSpacing = 5;
    [SerializeField] [HideInInspector] private Font _font;
    [SerializeField] [HideInInspector] private FontStyle _fontStyle;
    /// <summary>
    /// Extra gap after every glyph; caret and hit-testing shift left by half of charSpacing *
    /// characterSize / 10.
    /// </summary>
    [HideInInspector] [SerializeField] private float _charSpacing = 0;
    [HideInInspector] [SerializeField] private bool _enableRichText;
    /// <summary>
    /// When set, RebuildMesh draws one bullet per non-newline character on a single line.
    /// </summary>
    [HideInInspector] [SerializeField] private bool _secure;
    [HideInInspector] [SerializeField] private string _text = string.Empty;
    [SerializeField] [HideInInspector] private string _placeHolder = string.Empty;
    [SerializeField] [HideInInspector] private Color _textColor = Color.white;
    [HideInInspector] [SerializeField] private Color _cursorColor = Color.yellow;
    [SerializeField] [HideInInspector] private Color _placeHolderColor = Color.gray;
    /// <summary>
    /// Layout width: single-line text is cut off past it, multiline text wraps at it, and right or
    /// center alignment caps the measured line at it.
    /// </summary>
    [HideInInspector] [SerializeField] private float _width = 350;
    /// <summary>
    /// Visible height; a caret stop lower than this scrolls into view during RebuildMesh.
    /// </summary>
    [HideInInspector] [SerializeField] private float _height = 70;
    [SerializeField] [HideInInspector] private bool _multiline = false;
    /// <summary>
    /// Unscaled distance from the lowest to the highest glyph in RebuildMesh's reference set, so
    /// every line gets the same height whatever it contains.
    /// </summary>
    private float lineHeight;
    /// <summary>
    /// Wrapped-line count from the previous RebuildMesh; the next rebuild sizes its buffers and
    /// reserves highlight quads with it before recounting.
    /// </summary>
    private int estimateAutoNewLines;
    /// <summary>
    /// One stop per laid-out glyph (its left edge at the line top), one at each line end and one
    /// final; since a newline maps to its line-end stop, multiline stop i matches text index i.
    /// Example: "ab\ncd" gives a, b, end, c, d, end, final, seven stops.
    /// </summary>
    private System.Collections.ArrayList characterPositions;
    // The mesh and material this view made (a clone starts out sharing its source's), destroyed when replaced.
    private Mesh builtMesh;
    private Material builtMaterial;
    /// <summary>
    /// Caret position as an index into text and characterPositions; read through cursorInsertIndex,
    /// which clamps it.
    /// </summary>
    [SerializeField] [HideInInspector] private int _cursorInsertIndex = 0;
    /// <summary>
    /// Selects the caret quad's colour in RebuildMesh, clear when false; ShowCursor flips it to
    /// blink.
    /// </summary>
    private bool cursorVisible = false;

    /// <summary>
    /// False until the first move after a touch goes down, so that move only records _lastPosY
    /// instead of scrolling by the distance from an old position.
    /// </summary>
    [HideInInspector] private bool isMoved = false;
    /// <summary>
    /// Added to scrollOffset when writing _MoveYOffset; the textAlignment setter resets it to zero.
    /// </summary>
    [HideInInspector] [SerializeField] private float moveStartY = 0f;
    /// <summary>
    /// Latest drag step, reused by MoveAcceleration as the starting momentum after release.
    /// </summary>
    [HideInInspector] private float moveOffset = 0f;
    /// <summary>
    /// Screen y of the previous move; isMoved ensures this start value is overwritten before it
    /// feeds a delta.
    /// </summary>
    [HideInInspector] private float _lastPosY = -9999f;

    public TextAlignment textAlignment {
        get { return _textAlignment; }
        set {
            float colliderCenterY = 0;
            float colliderCenterX = 0;
            // These writes go to sharedMaterial, which the font setter creates per instance, so
            // they affect only this view; the rectangle's y is the negated height, the same
            // downward extent given to the collider below.
            GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(0, -height, 0, 0));
            this.moveStartY = 0f;
            colliderCenterY = -height / 2;
            // Left-aligned lines grow rightwards from the origin and right-aligned ones leftwards,
            // so the collider centre moves half a width to that side; centered keeps x at 0.
            // Example: width 350, height 70, left aligned gives centre (175, -35).
            if (value == TextAlignment.Left) {
                colliderCenterX = width / 2f;
            }
            else if (value == TextAlignment.Right) {
                colliderCenterX = -width / 2f;
            }
            GetComponent<BoxCollider>().center = new Vector2(colliderCenterX, colliderCenterY);
            
            GetComponent<Renderer>().sharedMaterial.SetFloat("_ScreenHeight", ProjectSettings.SceneHeight / 2);
            // Self-assignment reruns the setter, re-clamping the offset and pushing it into the
            // material now that moveStartY is zero.
            scrollOffset = scrollOffset;
            _textAlignment = value;
            this.RebuildMesh();
        }
    }
    public float scrollOffset {
        get { return _scrollOffset; }
        set {
            // Renderer.bounds is the world-space box of the current mesh, so the limit is how far
            // the text extends past the visible height. Example: bounds 200 and height 70 allow 0
            // to 130; 150 becomes 130 and -5 becomes 0.
            float maxY = gameObject.GetComponent<Renderer>().bounds.size.y - height;
            if (maxY < 0) {
                maxY = 0;
            }
            if (value < 0) {
                value = 0;
            }
            else if (value > maxY) {
                value = maxY;
            }
            _scrollOffset = value;
            GetComponent<Renderer>().sharedMaterial.SetFloat("_MoveYOffset", value + moveStartY);
        }
    }
    /// <summary>
    /// Gets or sets the size of the character.
    /// </summary>
    /// <value>
    /// The size of the character.
    /// </value>
    public float characterSize {
        get { return _characterSize; }
        set {
            // Negative sizes clamp to zero rather than mirroring the glyphs.
            if (value < 0) {
                value = 0;
            }
            _characterSize = value;
            this.RebuildMesh();
        }
    }

    /// <summary>
    /// Gets or sets the size of the font.
    /// </summary>
    /// <value>
    /// The size of the font.
    /// </value>
    public int fontSize {
        get { return _fontSize; }
        set {
            if (value < 0) {
                value = 0;
            }
            _fontSize = value;
            this.RebuildMesh();
        }
    }

    /// <summary>
    /// Gets or sets the font.
    /// </summary>
    /// <value>
    /// The font.
    /// </value>
    public Font font {
        get { return _font; }
        set {
            _font = value;
            // Every assignment, including the self-assignment in Awake, builds a fresh material
            // and destroys the one this view built before, so the shader values written later
            // belong to this instance alone.
            var mat = new Material(Shader.Find("Swift/FontMask"));
            Destroy(builtMaterial);
            builtMaterial = mat;
            this.GetComponent<MeshRenderer>().sharedMaterial = mat;
            // Awake replaces a null font with built-in Arial before its first rebuild, since
            // RebuildMesh calls into the font.
            if(font != null) {
                this.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = font.material.mainTexture;
            }
            this.RebuildMesh();
        }
    }

    /// <summary>
    /// Gets or sets the font style.
    /// </summary>
    /// <value>
    /// The font style.
    /// </value>
    public FontStyle fontStyle {
        get { return _fontStyle; }
        set {
            _fontStyle = value;
            this.RebuildMesh();
        }
    }

    /// <summary>
    /// Gets or sets the space between lines.
    /// </summary>
    /// <value>
    /// The line spacing.
    /// </value>
    public float lineSpacing {
        get { return _lineSpacing; }
        set {
            if (value < 0) {
                value = 0;
            }
            _lineSpacing = value;
            this.RebuildMesh();
        }
    }
    /// <summary>
    /// Gets or sets the space between characters.
    /// </summary>
    /// <value>
    /// The char spacing.
    /// </value>
    public float charSpacing {
        get { return _charSpacing; }
        set {
            // This setter does not rebuild; the new spacing shows at the next RebuildMesh.
            if (value < 0) {
                value = 0;
            }
            _charSpacing = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TextView"/> enable rich text.
    /// </summary>
    /// <value>
    /// <c>true</c> if enable rich text; otherwise, <c>false</c>.
    /// </value>
    public bool enableRichText {
        get { return _enableRichText; }
        set {
            _enableRichText = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TextView"/> is secure.
    /// </summary>
    /// <value>
    /// <c>true</c> if secure; otherwise, <c>false</c>.
    /// </value>
    public bool secure {
        get { return _secure; }
        set {
            // Rebuilds only on an actual change, since toggling secure replaces every drawn glyph.
            if (value != _secure) {
                _secure = value;
                this.RebuildMesh();
            }
        }
    }

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>
    /// The text.
    /// </value>
    public string text {
        get { return _text; }
        set {
            // The comparison runs before null is mapped to empty, so assigning null to an empty
            // text still rebuilds and raises textChangedDelegate.
            if (_text != value) {
                if (value == null) {
                    value = string.Empty;
                }
                _text = value;
                this.RebuildMesh();
                if(textChangedDelegate != null) {
					textChangedDelegate(this);
                }
            }
        }
    }
    /// <summary>
    /// Gets or sets the place holder.
    /// </summary>
    /// <value>
    /// The place holder.
    /// </value>
    public string placeHolder {
        get {
            return _placeHolder;
        }
        set {
            if (_placeHolder != value) {
                if (value == null) {
                    value = string.Empty;
                }
                _placeHolder = value;
                this.RebuildMesh();
            }
        }
    }
    /// <summary>
    /// Gets or sets the color of the text.
    /// </summary>
    /// <value>
    /// The color of the text.
    /// </value>
    public Color textColor {
        get { return _textColor; }
        set {
            if (_textColor != value) {
                _textColor = value;
                this.RebuildMesh();
            }
        }
    }
    /// <summary>
    /// Gets or sets the color of the cursor.
    /// </summary>
    /// <value>
    /// The color of the cursor.
    /// </value>
    public Color cursorColor {
        get { return _cursorColor; }
        set {
            // No rebuild: ShowCursor reads cursorColor at each blink, and the selection markers
            // take it at the next rebuild.
            if (_cursorColor != value) {
                _cursorColor = value;
            }
        }
    }
    /// <summary>
    /// Gets or sets the color of the place holder.
    /// </summary>
    /// <value>
    /// The color of the place holder.
    /// </value>
    public Color placeHolderColor {
        get { return _placeHolderColor; }
        set {
            if (_placeHolderColor != value) {
                _placeHolderColor = value;
                this.RebuildMesh();
            }
        }
    }
    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    /// <value>
    /// The width.
    /// </value>
    public float width {
        get { return _width; }
        set {
            // Only the collider width changes immediately; layout reads the new width at the next
            // RebuildMesh, and the collider's z size is set to 0.
            if (value < 0) {
                value = 0;
            }
            var boxCollider = GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(value, boxCollider.size.y, 0);
            _width = value;
        }
    }
    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    /// <value>
    /// The height.
    /// </value>
    public float height {
        get { return _height; }
        set {
            if (value < 0) {
                value = 0;
            }
            var boxCollider = GetComponent<BoxCollider>();
            boxCollider.size = new Vector3(boxCollider.size.x, value, 0);
            _height = value;
        }
    }
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TextView"/> is multiline.
    /// </summary>
    /// <value>
    /// <c>true</c> if multiline; otherwise, <c>false</c>.
    /// </value>
    public bool multiline {
        get { return _multiline; }
        set {
            if (value != _multiline) {
                _multiline = value;
                this.RebuildMesh();
            }
        }
    }
	
    /// <summary>
    /// Clamps to [0, text.Length]; the getter writes the clamp back, so shortening text pulls the
    /// stored index in. Example: index 10 with text cut to 4 characters reads and stores 4.
    /// </summary>
    private int cursorInsertIndex {
        get {
            if (_cursorInsertIndex > this.text.Length) {
                _cursorInsertIndex = this.text.Length;
            }
            return _cursorInsertIndex;
        }
        set {
            if (value > this.text.Length) {
                value = this.text.Length;
            }
            if (value < 0) {
                value = 0;
            }
            _cursorInsertIndex = value;
        }
    }
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TextView"/> is editable.
    /// </summary>
    /// <value>
    /// <c>true</c> if editable; otherwise, <c>false</c>.
    /// </value>
    public bool editable {
        get {
            return _editable;
        }
        set {
            // Nothing else in this class reads _editable; the collider is the only other thing the
            // setter changes.
            this.GetComponent<BoxCollider>().enabled = value;
            _editable = value;
        }
    }
    [HideInInspector] [SerializeField] private bool _editable = true;
	
    private bool isInPlaceHolder {
        get {
            // The placeholder shows only when text is empty and there is a placeholder to show.
            return string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(placeHolder);
        }
    }

    /// <summary>
    /// Fills one set of arrays in order: a leading block of empty quads, one per expected line, for
    /// UpdateSelection's highlights; one quad per glyph; the caret quad; and spare quads at the
    /// end, whose last two hold the selection markers. Vertex, uv and colour arrays share a quad
    /// index; triangles take six entries per quad.
    /// </summary>
    private void RebuildMesh() {
        // Calc Char Positions
        string[] strArray = null;
        // Placeholder and secure text are flattened to one line whatever multiline says;
        // single-line mode drops newlines from the text.
        if (isInPlaceHolder) {
            strArray = new string[] {
                placeHolder.Replace("\n", string.Empty)
            };
        }
        else if (secure) {
            // replace with •
            strArray = new string[] {
                string.Empty
            };
            // Example: "ab\nc" becomes three bullets.
            for (int m = 0; m < text.Replace("\n", string.Empty).Length; m++) {
                strArray[0] += "•";
            }
        }
        else if (!multiline) {
            strArray = new string[] {
                text.Replace("\n", string.Empty)
            };
        }
        else {
            strArray = text.Split('\n');
        }
        // Rebuilt every time; caret, selection and hit-testing all index into this fresh list.
        characterPositions = new System.Collections.ArrayList();
        string info = "•abcdefghijklmnopqrstuvwxyz,.!1234 567890ABCDEFGHIJKLMNOPQRSTUVWXYZ█|申";
        // Requests the reference glyphs plus every character of text and placeholder at this size
        // so GetCharacterInfo below finds them; the request can rebuild the atlas and raise
        // Font.textureRebuilt.
        font.RequestCharactersInTexture(info + text + placeHolder, fontSize, fontStyle);
        Mesh mesh = new Mesh();
        // Quad budget: one per text character, one per line, one per wrapped line from the
        // previous build, plus three for the caret and two markers. Example: "ab\ncd" without
        // wrapping gives 5 + 2 + 0 + 3 = 10 quads, 40 vertices and 60 triangle indices.
        int charCount = text.Length + strArray.Length + estimateAutoNewLines + 3;
        if (isInPlaceHolder) {
            charCount = placeHolder.Length + strArray.Length + estimateAutoNewLines + 3;
        }
        Vector3[] verts = new Vector3[charCount * 4];
        int[] triangles = new int[charCount * 6];
        Vector2[] uvs = new Vector2[charCount * 4];
        Color[] colors = new Color[verts.Length];
        int minY = 0;
        int maxY = 0;
        // Line metrics come from the fixed reference set rather than the current text, so line
        // height stays constant as the text changes.
        for (int i = 0; i < info.Length; i++) {
            CharacterInfo mInfo;
            font.GetCharacterInfo(info[i], out mInfo, fontSize, fontStyle);
            if (mInfo.minY < minY) {
                minY = mInfo.minY;
            }
            if (mInfo.maxY > maxY) {
                maxY = mInfo.maxY;
            }
        }
        lineHeight = maxY - minY;
        float _size = characterSize / 10;
        // The first baseline sits maxY plus 4 below the origin, so a stop's y (baseline + maxY) is
        // -4 on the first line.
        Vector3 charPosition = new Vector3(0, -maxY * _size - 4, 0);
        // Glyph quads start after the reserved block; those leading quads stay zero-sized unless
        // UpdateSelection draws into them.
        int bufferLineCount = estimateAutoNewLines + strArray.Length;
        int maxIndex = bufferLineCount * 4;
        int uvMaxIndex = bufferLineCount * 4;
        int ccIndex = bufferLineCount * 4;
        int triIndex = bufferLineCount * 6;
        // Reset so the loop below counts this build's wraps for the next rebuild.
        estimateAutoNewLines = 0;
        for (int i = 0; i < strArray.Length; i++) {
            string line = strArray[i];
            float offset = 0;
            // For right and center alignment the line is measured first, capped at width and
            // without the trailing spacing. Example: three glyphs of advance 20 at scale 0.55, no
            // spacing, measure 33; center starts at -16.5, right at -33.
            if (textAlignment != TextAlignment.Left) {
                for (int j = 0; j < line.Length; j++) {
                    CharacterInfo charInfo;
                    font.GetCharacterInfo(line[j], out charInfo, fontSize, fontStyle);
                    offset += charInfo.advance * _size + charSpacing;
                    if (offset > width) {
                        offset = width;
                        break;
                    }
                }
                offset -= charSpacing;
            }
            if (textAlignment == TextAlignment.Center) {
                offset = offset / 2;
            }
            charPosition.x = -offset;

            float lineStartX = charPosition.x;
            int lastSpaceIndex = 0;
            for (int j = 0; j < line.Length; j++) {
                CharacterInfo charInfo;
                font.GetCharacterInfo(line[j], out charInfo, fontSize, fontStyle);
                if (line[j] == ' ') {
                    lastSpaceIndex = j;
                }
                
                // Process auto new line
                if (charPosition.x + charInfo.maxX * _size - lineStartX > width) {
                    // A single line is cut at the first glyph that overflows; the rest get no
                    // quads and no stops.
                    if(!multiline) {
                        break;
                    }
                    // Word wrap: if a space was seen after position 0 and glyphs follow it, those
                    // glyphs are unwritten by rewinding every buffer index and dropping their
                    // stops, and layout resumes after the space. Example: "hello world"
                    // overflowing at 'r' (j 8, space at 5) removes 'w' and 'o' and resumes at j 6.
                    if(lastSpaceIndex != 0 && j - lastSpaceIndex - 1 > 0) {
                        int delIndex = j - lastSpaceIndex - 1;
                        triIndex -= delIndex * 6;
                        ccIndex -= delIndex * 4;
                        uvMaxIndex -= delIndex * 4;
                        maxIndex -= delIndex * 4;
                        j = lastSpaceIndex + 1;
                        lastSpaceIndex = 0;
                        // Refetched because charInfo still describes the character that
                        // overflowed.
                        font.GetCharacterInfo(line[j], out charInfo, fontSize, fontStyle);
                        characterPositions.RemoveRange(characterPositions.Count - delIndex, delIndex);
                    }
                    // A wrapped break adds no stop, which keeps stop indices aligned with text
                    // indices.
                    estimateAutoNewLines++;
                    charPosition.y -= lineHeight * _size + lineSpacing;
                    charPosition.x = -offset;
                    
                }
                
                // Corners go top-left, top-right, bottom-right, bottom-left, matching the uv order
                // below and the triangles (0,1,2) and (0,2,3).
                verts[maxIndex++] = charPosition + new Vector3(charInfo.minX, charInfo.maxY, 0) * _size;
                verts[maxIndex++] = charPosition + new Vector3(charInfo.maxX, charInfo.maxY, 0) * _size;
                verts[maxIndex++] = charPosition + new Vector3(charInfo.maxX, charInfo.minY, 0) * _size;
                verts[maxIndex++] = charPosition + new Vector3(charInfo.minX, charInfo.minY, 0) * _size;

                characterPositions.Add(new Vector2(verts[maxIndex - 4].x, charPosition.y + maxY * _size));

                uvs[uvMaxIndex++] = charInfo.uvTopLeft;
                uvs[uvMaxIndex++] = charInfo.uvTopRight;
                uvs[uvMaxIndex++] = charInfo.uvBottomRight;
                uvs[uvMaxIndex++] = charInfo.uvBottomLeft;

                triangles[triIndex++] = uvMaxIndex - 4;
                triangles[triIndex++] = uvMaxIndex - 3;
                triangles[triIndex++] = uvMaxIndex - 2;

                triangles[triIndex++] = uvMaxIndex - 4;
                triangles[triIndex++] = uvMaxIndex - 2;
                triangles[triIndex++] = uvMaxIndex - 1;
                
                var co = textColor;
                if (isInPlaceHolder) {
                    co = placeHolderColor;
                }
                colors[ccIndex++] = co;
                colors[ccIndex++] = co;
                colors[ccIndex++] = co;
                colors[ccIndex++] = co;
                
                // The pen moves by advance plus charSpacing; the quad's own extent comes from minX
                // and maxX.
                charPosition += new Vector3(charInfo.advance * _size + charSpacing, 0, 0);
            }
            // Line-end stop 3 units past the pen; a newline's caret index lands here.
            characterPositions.Add(new Vector2(charPosition.x + 3, charPosition.y + maxY * _size));
            if (i != strArray.Length - 1) {
                charPosition.y -= lineHeight * _size + lineSpacing;
            }
        }
        // A further stop after the last line end, so the count is characters plus lines plus one.
        characterPositions.Add(new Vector2(charPosition.x + 3, charPosition.y + maxY * _size));
        CharacterInfo cursor;
        font.GetCharacterInfo('|', out cursor, fontSize, fontStyle);
        int tempCurIndex = cursorInsertIndex;
        // Truncated single-line text, and text whose newlines were removed, can leave fewer stops
        // than cursorInsertIndex allows.
        if (tempCurIndex > characterPositions.Count - 1) {
            tempCurIndex = characterPositions.Count - 1;
        }
        var pos = (Vector2)characterPositions[tempCurIndex];
        
        // A caret below the visible height scrolls so its line's bottom reaches the bottom edge.
        // Example: stop y -120, height 70, scaled line height 30 give scrollOffset 80, then
        // clamped by the setter.
        if (-pos.y > height) {
            scrollOffset = -pos.y- height + lineHeight * _size;
        }
        
        // The caret is a 3-unit-wide quad one scaled line tall, drawn with the '|' glyph's uvs and
        // shifted left by half the scaled spacing.
        float offset_ = charSpacing * _size / 2;
        verts[maxIndex++] = new Vector3(pos.x - 3 - offset_, pos.y);
        verts[maxIndex++] = new Vector3(pos.x - offset_, pos.y);
        verts[maxIndex++] = new Vector3(pos.x - offset_, pos.y - lineHeight * _size);
        verts[maxIndex++] = new Vector3(pos.x - 3 - offset_, pos.y - lineHeight * _size);
        uvs[uvMaxIndex++] = cursor.uvTopLeft;
        uvs[uvMaxIndex++] = cursor.uvTopRight;
        uvs[uvMaxIndex++] = cursor.uvBottomRight;
        uvs[uvMaxIndex++] = cursor.uvBottomLeft;
        triangles[triIndex++] = uvMaxIndex - 4;
        triangles[triIndex++] = uvMaxIndex - 3;
        triangles[triIndex++] = uvMaxIndex - 2;
        triangles[triIndex++] = uvMaxIndex - 4;
        triangles[triIndex++] = uvMaxIndex - 2;
        triangles[triIndex++] = uvMaxIndex - 1;

        // Local shadowing the property: clear keeps the quad in the mesh while drawing nothing.
        Color cursorColor = Color.clear;
        if (this.cursorVisible) {
            cursorColor = this.cursorColor;
        }
        // mark index
        cursorIndex = ccIndex;
        colors[ccIndex++] = cursorColor;
        colors[ccIndex++] = cursorColor;
        colors[ccIndex++] = cursorColor;
        colors[ccIndex++] = cursorColor;
        
        // Marked dynamic because colours change at every blink and geometry at every selection
        // update.
        mesh.MarkDynamic();
        mesh.vertices = verts;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.uv = uvs;
        // The previous mesh this view built is destroyed only after its replacement is complete.
        Destroy(builtMesh);
        builtMesh = mesh;
        gameObject.GetComponent<MeshFilter>().sharedMesh = mesh;
        // Must follow the mesh assignment, because UpdateSelection edits the MeshFilter's current
        // mesh.
        UpdateSelection();
    }
	
    /// <summary>
    /// Writes highlight rows into the reserved leading quads and two markers into the last two
    /// quads of the current mesh; nothing is drawn unless startIndex is below endIndex and text is
    /// non-empty.
    /// </summary>
    private void UpdateSelection() {
        if (_selectRange.endIndex > characterPositions.Count - 1) {
            _selectRange.endIndex = characterPositions.Count - 1;
        }
        if (this.selectRange.startIndex < this.selectRange.endIndex && this.text.Length > 0) {
            var sPos = (Vector2)characterPositions[this.selectRange.startIndex];
            var ePos = (Vector2)characterPositions[this.selectRange.endIndex];
            var mesh = this.gameObject.GetComponent<MeshFilter>().sharedMesh;
            var triangles = mesh.triangles;
            var verts = mesh.vertices;
            var uvs = mesh.uv;
            var colors = mesh.colors;
            float _size = characterSize / 10;
            int maxIndex = 0;
            int vertsMaxIndex = 0;
            int uvMaxIndex = 0;
            int colorsMaxIndex = 0;
            CharacterInfo fullBlock;
            // The full block was requested in RebuildMesh's reference set, so its uvs exist in the
            // atlas.
            font.GetCharacterInfo('█', out fullBlock, fontSize, fontStyle);
            
			
            // ePos becomes the bottom of the end stop's line; the loop steps one line at a time
            // from the start line while each row's bottom stays at or above it.
            ePos.y -= lineHeight * _size;
            ePos.x -= charSpacing * _size;
            var nowPos = sPos;
            var nowEndPos = sPos;
            nowEndPos.y -= lineHeight * _size;
            bool firstLine = true;
            while (nowEndPos.y >= ePos.y) {
                // Rows after the first start at x 0, and each row but the last runs to width.
                if (!firstLine) {
                    nowPos.x = 0;
                }
                // When the next row would fall below the end line (1-unit tolerance), this row is
                // the last and ends at ePos.
                if (nowEndPos.y - lineHeight * _size < ePos.y - 1) {
                    nowEndPos = ePos;
                } else {
                    nowEndPos.x = width;
                }
				
                // z 10 puts highlights at a different depth from the glyphs at z 0.
                verts[vertsMaxIndex++] = new Vector3(nowPos.x, nowEndPos.y, 10);
                verts[vertsMaxIndex++] = new Vector3(nowEndPos.x, nowEndPos.y, 10);
                verts[vertsMaxIndex++] = new Vector3(nowEndPos.x, nowPos.y, 10);
                verts[vertsMaxIndex++] = new Vector3(nowPos.x, nowPos.y, 10);
                uvs[uvMaxIndex++] = fullBlock.uvTopLeft;
                uvs[uvMaxIndex++] = fullBlock.uvTopRight;
                uvs[uvMaxIndex++] = fullBlock.uvBottomRight;
                uvs[uvMaxIndex++] = fullBlock.uvBottomLeft;
                triangles[maxIndex++] = uvMaxIndex - 4;
                triangles[maxIndex++] = uvMaxIndex - 3;
                triangles[maxIndex++] = uvMaxIndex - 2;
                triangles[maxIndex++] = uvMaxIndex - 4;
                triangles[maxIndex++] = uvMaxIndex - 2;
                triangles[maxIndex++] = uvMaxIndex - 1;
                Color co = Color.blue;
                colors[colorsMaxIndex++] = co;
                colors[colorsMaxIndex++] = co;
                colors[colorsMaxIndex++] = co;
                colors[colorsMaxIndex++] = co;
                firstLine = false;
                nowEndPos.y -= lineHeight * _size + lineSpacing;
                nowPos.y -= lineHeight * _size + lineSpacing;
            }
			
            // The markers overwrite the last two quads, the spares RebuildMesh budgets past the
            // caret.
            maxIndex = triangles.Length - 12;
            vertsMaxIndex = verts.Length - 8;
            uvMaxIndex = uvs.Length - 8;
            colorsMaxIndex = colors.Length - 8;
            var pos = (Vector2)characterPositions[selectRange.startIndex];
            var endPos = (Vector2)characterPositions[selectRange.endIndex];
            endPos.x -= charSpacing * _size;
            verts[vertsMaxIndex++] = new Vector3(pos.x, pos.y - lineHeight * _size, 10);
            verts[vertsMaxIndex++] = new Vector3(pos.x + 4, pos.y - lineHeight * _size, 10);
            verts[vertsMaxIndex++] = new Vector3(pos.x + 4, pos.y, 10);
            verts[vertsMaxIndex++] = new Vector3(pos.x, pos.y, 10);
            uvs[uvMaxIndex++] = fullBlock.uvTopLeft;
            uvs[uvMaxIndex++] = fullBlock.uvTopRight;
            uvs[uvMaxIndex++] = fullBlock.uvBottomRight;
            uvs[uvMaxIndex++] = fullBlock.uvBottomLeft;
            triangles[maxIndex++] = uvMaxIndex - 4;
            triangles[maxIndex++] = uvMaxIndex - 3;
            triangles[maxIndex++] = uvMaxIndex - 2;
            triangles[maxIndex++] = uvMaxIndex - 4;
            triangles[maxIndex++] = uvMaxIndex - 2;
            triangles[maxIndex++] = uvMaxIndex - 1;
            // cursorColor here is the property, not RebuildMesh's local, so markers show even
            // while the caret is blinked off.
            colors[colorsMaxIndex++] = cursorColor;
            colors[colorsMaxIndex++] = cursorColor;
            colors[colorsMaxIndex++] = cursorColor;
            colors[colorsMaxIndex++] = cursorColor;
			
            verts[vertsMaxIndex++] = new Vector3(endPos.x, endPos.y - lineHeight * _size, 10);
            verts[vertsMaxIndex++] = new Vector3(endPos.x + 4, endPos.y - lineHeight * _size, 10);
            verts[vertsMaxIndex++] = new Vector3(endPos.x + 4, endPos.y, 10);
            verts[vertsMaxIndex++] = new Vector3(endPos.x, endPos.y, 10);
            uvs[uvMaxIndex++] = fullBlock.uvTopLeft;
            uvs[uvMaxIndex++] = fullBlock.uvTopRight;
            uvs[uvMaxIndex++] = fullBlock.uvBottomRight;
            uvs[uvMaxIndex++] = fullBlock.uvBottomLeft;
            triangles[maxIndex++] = uvMaxIndex - 4;
            triangles[maxIndex++] = uvMaxIndex - 3;
            triangles[maxIndex++] = uvMaxIndex - 2;
            triangles[maxIndex++] = uvMaxIndex - 4;
            triangles[maxIndex++] = uvMaxIndex - 2;
            triangles[maxIndex++] = uvMaxIndex - 1;
            colors[colorsMaxIndex++] = cursorColor;
            colors[colorsMaxIndex++] = cursorColor;
            colors[colorsMaxIndex++] = cursorColor;
            colors[colorsMaxIndex++] = cursorColor;
            mesh.triangles = triangles;
            mesh.vertices = verts;
            mesh.uv = uvs;
            mesh.colors = colors;
        }
    }

    /// <summary>
    /// Runs in edit mode too because of ExecuteInEditMode; the self-assignments push serialized
    /// values through their setters so material, collider and shader values match them before the
    /// first rebuild.
    /// </summary>
    void Awake() {
        if (font == null) {
            font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        }
        else {
            // Reassigning the same font still runs the setter and gives this instance its own
            // material.
            font = font;
        }
        textAlignment = textAlignment;
        scrollOffset = scrollOffset;
        // Removed in OnDestroy, since the static event would otherwise keep calling this component
        // after destruction.
        Font.textureRebuilt += OnFontTextureRebuilt;
        this.RebuildMesh();
    }

    /// <summary>
    /// Shows the caret at once with a full rebuild, holds 0.7 s, then toggles every 0.5 s by
    /// rewriting only the four caret colours at cursorIndex. It is started and stopped by name,
    /// which StopCoroutine(string) requires.
    /// </summary>
    IEnumerator ShowCursor() {
        this.cursorVisible = true;
        this.RebuildMesh();
        yield return new WaitForSeconds(0.7f);
        while (true) {
            this.cursorVisible = !this.cursorVisible;
            var mesh = this.GetComponent<MeshFilter>().sharedMesh;
            var colors = mesh.colors;
            for(int i = cursorIndex; i < cursorIndex + 4; i++) {
                if(cursorVisible) {
                    colors[i] = this.cursorColor;
                }
                else {
                    colors[i] = Color.clear;
                }
            }
            mesh.colors = colors;
            yield return new WaitForSeconds(0.5f);
        }
    }



    private void LongPressedCallBack() {
        this.isLongPress = true;
    }
    /// <summary>
    /// Stops any glide from the previous release, clears drag state and arms the one-second
    /// long-press timer.
    /// </summary>
    private void OnDown(Vector2 pos) {
        this.moveOffset = 0;
        this.StopCoroutine("MoveAcceleration");
        this.isMoved = false;
        this.Invoke("LongPressedCallBack", 1);
    }
    /// <summary>
    /// A long press drags the caret to the nearest stop; otherwise movement scrolls by the change
    /// in screen y since the previous move.
    /// </summary>
    private void OnMove(Vector2 pos) {
        if (this.isLongPress) {
            this.cursorInsertIndex = GetInsertPlace(pos);
        }
        else {
            if(this.isMoved) {
                this.moveOffset = pos.y - _lastPosY;
                this.scrollOffset += this.moveOffset;
            }
            _lastPosY = pos.y;
            this.isMoved = true;
        }
    }
    /// <summary>
    /// Release handling runs as a coroutine because OnUp yields before opening the keyboard.
    /// </summary>
    private void OnUpOutSide(Vector2 pos) {
        StartCoroutine(OnUp(pos));
    }

    /// <summary>
    /// Converts a screen point into local mesh units through Camera.main, the object's position and
    /// lossy scale, subtracts scrollOffset, raises it half a line to compare with line tops, and
    /// returns the nearest stop by straight-line distance, or -1 if none lies within 999 units.
    /// </summary>
    private int GetInsertPlace(Vector2 pos) {
        var touchPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
        touchPos -= this.transform.position;
        var _pos = new Vector2(touchPos.x, touchPos.y);
        float _size = characterSize / 10;
        _pos.y -= scrollOffset;
        _pos.y += lineHeight * _size / 2;
        _pos.x /= this.transform.lossyScale.x;
        _pos.y /= this.transform.lossyScale.y;
        float nearestDistance = 999f;
        int smallestInx = -1;
        for(int i = 0; i < characterPositions.Count; i++) {
            var charPos = (Vector2)characterPositions[i];
            // Shifted by the same half spacing as the caret quad, so hits match where the caret is
            // drawn.
            charPos.x -= charSpacing * _size / 2;
			float d = Vector2.Distance(_pos, charPos);
            if(d < nearestDistance) {
                nearestDistance = d;
                smallestInx = i;
            }
        }
        return smallestInx;
    }
    /// <summary>
    /// Cancels the long press, places the caret and restarts its blink, starts the momentum glide,
    /// takes focus and, if no keyboard of this view is visible, opens one after a yield.
    /// </summary>
    private IEnumerator OnUp(Vector2 pos) {
        this.CancelInvoke("LongPressedCallBack");
        this.isLongPress = false;
		
        var smallestInx = GetInsertPlace(pos);
		
        if(smallestInx >= 0) {
            this.cursorInsertIndex = smallestInx;
            this.cursorVisible = true;
            // Only an already focused view restarts the blink here; a newly focused one starts it
            // in the keyboard block below.
            if (focusedTextView == this) {
                StopCoroutine("ShowCursor");
                StartCoroutine("ShowCursor");
            }
        }

        // After a tap moveOffset is 0, so the glide ends at once.
        StartCoroutine("MoveAcceleration");

        // show keyboard
        focusedTextView = this;
        // Focus moved above, so the previously focused view stops only when its own UpdateText
        // sees the change.
        if (!touchKeyboardVisible || !TouchScreenKeyboard.visible) {
            yield return new WaitForSeconds(0f);
            touchScreenKeyboard = TouchScreenKeyboard.Open(this.text, this.keyboardType, false, this.multiline, this.secure);
            TouchScreenKeyboard.hideInput = true;
            if(beginToEditDelegate != null) {
                beginToEditDelegate(this);
            }
            touchKeyboardVisible = true;
            // focusedTextView is this view here, so this cancels its own earlier polling before
            // rescheduling it every 0.0125 s after 0.2 s.
            focusedTextView.CancelInvoke("UpdateText");
            this.InvokeRepeating("UpdateText", 0.2f, 0.0125f);
            cursorVisible = true;
            focusedTextView.StopCoroutine("ShowCursor");
            StartCoroutine("ShowCursor");
        }

    }

    /// <summary>
    /// A view that lost focus while a keyboard is visible stops polling and hides its caret; the
    /// focused view, or any view when none is focused, copies the keyboard text, which raises
    /// textChangedDelegate only on change. Either way, editing ends once this view's keyboard is
    /// done or cancelled or none is visible.
    /// </summary>
    void UpdateText() {
        if (focusedTextView != this && focusedTextView != null) {
            // exit editing.
            if (TouchScreenKeyboard.visible) {
                CancelInvoke("UpdateText");
                StopCoroutine("ShowCursor");
                cursorVisible = false;
                this.RebuildMesh();
                touchKeyboardVisible = false;
            }
        }
        else {
            if(TouchScreenKeyboard.visible) {
                this.text = touchScreenKeyboard.text;
            }
        }
        if(touchScreenKeyboard.done || touchScreenKeyboard.wasCanceled || !TouchScreenKeyboard.visible) {
            Debug.Log("" + touchScreenKeyboard.done + " " + touchScreenKeyboard.wasCanceled + " " + !TouchScreenKeyboard.visible);
            this._ExitEditing();
        }
    }
    /// <summary>
    /// Divides the step by 1.2 every 0.01 s while it exceeds 1. Example: a step of 10 takes 13
    /// divisions and scrolls about 45 more units.
    /// </summary>
    private IEnumerator MoveAcceleration() {
        while(System.Math.Abs(this.moveOffset) > 1) {
            this.moveOffset /= 1.2f;
            scrollOffset += this.moveOffset;
            yield return new WaitForSeconds(0.01f);
        }
    }
	
    /// <summary>
    /// Clears focus only if this view holds it, so a new owner is left alone; the caret is hidden
    /// by a rebuild before finishEditDelegate runs.
    /// </summary>
    void _ExitEditing() {
        if (focusedTextView == this) {
            focusedTextView = null;
        }
        StopCoroutine("ShowCursor");
        CancelInvoke("UpdateText");
        touchKeyboardVisible = false;
        cursorVisible = false;
        this.RebuildMesh();
        if(finishEditDelegate != null) {
            finishEditDelegate(this);
        }
    }
	
    // editing control by interface
    public void StartEditing() {
        // Like OnUp's keyboard block, but leaves the caret index and scrolling unchanged and opens
        // without yielding.
        focusedTextView = this;
        if (!touchKeyboardVisible || !TouchScreenKeyboard.visible) {
            // show keyboard
            touchScreenKeyboard = TouchScreenKeyboard.Open(this.text, this.keyboardType, false, this.multiline, this.secure);
            TouchScreenKeyboard.hideInput = true;
            if(beginToEditDelegate != null) {
                beginToEditDelegate(this);
            }
            touchKeyboardVisible = true;
            focusedTextView.CancelInvoke("UpdateText");
			
            this.InvokeRepeating("UpdateText", 0.2f, 0.0125f);
            cursorVisible = true;
            focusedTextView.StopCoroutine("ShowCursor");
            StartCoroutine("ShowCursor");
        }
    }
	
    public void ExitEditing() {
        // The native keyboard is dismissed only for the focused view, but _ExitEditing and
        // finishEditDelegate run either way.
        if(focusedTextView == this) {
            _dismissKeyboard();
        }
        this._ExitEditing();
    }
	
    void OnDestroy() {
        Font.textureRebuilt -= OnFontTextureRebuilt;
        // Closes the native keyboard if the destroyed view still owns it.
        if(focusedTextView == this) {
            _dismissKeyboard();
        }
    }
	
    public static TextView Find(string name) {
        // GameObject.Find returns only active objects; the result is null when no object matches
        // or it has no TextView.
        var obj = GameObject.Find(name);
        if(obj != null) {
            return obj.GetComponent<TextView>();
        }
        return null;
    }
}
