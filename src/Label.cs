/*
 * Drives a TextMesh label that either shows its text as is or, when fitArea is on, keeps the full
 * string in _text and shows a wrapped, optionally trimmed copy clipped to a width by height box by
 * a masking shader. Setters cascade: width, height and text re-run textAnchor, which rewrites the
 * shader's _Rect, the BoxCollider center and scrollOffset; then FitArea rewraps the text or
 * FitSize shrinks the character size. The material must exist before textAnchor or scrollOffset
 * write to it, and Awake ensures this through UpdateMaterial. OnDown, OnMove and OnUp drag
 * scrollOffset, and after release it coasts to a stop.
 */
using UnityEngine;
using System;
using System.Collections;

[ExecuteInEditMode()]
public class Label : MonoBehaviour
{
	#region Values
	[SerializeField]
	[HideInInspector]
	private FontShaderType _fontShaderType;
	
	[SerializeField]
	[HideInInspector]
	private bool _fitArea;
	
	/// <summary>
	/// When true, FitArea also cuts text whose rendered height exceeds height by more than 10 units
	/// and ends it with "...".
	/// </summary>
	[HideInInspector]
	public bool trimTextWhenOverflow;

	/// <summary>
	/// Added to scrollOffset before it is sent to the shader; every anchor branch in textAnchor
	/// resets it to 0.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float moveStartY;

	[SerializeField]
	[HideInInspector]
	private float _scrollOffset;
	
	/// <summary>
	/// Stays false until the first OnMove after a press, so that move only records a position
	/// instead of scrolling by the distance from a stale _lastPosY.
	/// </summary>
	[HideInInspector]
	private bool isMoved;

	/// <summary>
	/// Latest drag delta in y; MoveAcceleration keeps applying it, shrinking, after release.
	/// </summary>
	[HideInInspector]
	private float moveOffset;
	
	[HideInInspector]
	[SerializeField]
	private bool _scrollable;
	
	[HideInInspector]
	[SerializeField]
	private bool _autoResizeText;
	
	[HideInInspector]
	public string localizationKey = string.Empty;
	
	[HideInInspector]
	[SerializeField]
	private float _characterSize;
	
	[SerializeField]
	[HideInInspector]
	private float _width = 200;
	
	[SerializeField]
	[HideInInspector]
	private float _height = 70;
	
	/// <summary>
	/// Full text in fitArea mode, while the TextMesh holds only the wrapped or trimmed copy.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private string _text = string.Empty;
	
	[HideInInspector]
	private float _lastPosY = -9999;
	#endregion
	#region Properties
	public bool scrollable {
		get {
			return _scrollable;
		}
		set {
			_scrollable = value;
			if(GetComponent<BoxCollider>()) {
				GetComponent<BoxCollider>().enabled = _scrollable;
			}
		}
	}
	
	public bool autoResizeText {
		get {
			return _autoResizeText;
		}
		set {
			_autoResizeText = value;
			// Assigning text to itself re-runs the text setter so the fit is redone in the new
			// mode.
			text = text;
		}
	}
	
	public bool hidden {
		get { return !GetComponent<Renderer>().enabled; }
		set { GetComponent<Renderer>().enabled = !value; }
	}
	
	public float width {
		get {
			return _width; 
		} 
		set {
			_width = value;
			
			if(_width < 0) {
				_width = 0;
			}
			
			// Reassigning the anchor recomputes _Rect and the collider center from the new size
			// before the text is refitted.
			textAnchor = textAnchor;
			
			if(GetComponent<Collider>() && autoResizeText) {
				FitSize(GetComponent<BoxCollider>().size);
			} else if(fitArea) {
				FitArea();
			}
		}
	}
	
	public float height {
		get { return _height; }
		set {
			_height = value;
			
			if(_height < 0) {
				_height = 0;
			}
			
			textAnchor = textAnchor;
				
			if(GetComponent<Collider>() && autoResizeText) {
				FitSize(GetComponent<BoxCollider>().size);
			} else if(fitArea) {
				FitArea();
			}
		}
	}
	
	public bool fitArea { 
		get { 
			return _fitArea; 
		} set {
			// Turning the mode on copies what the mesh shows into _text; turning it off restores
			// the full text before the collider is removed.
			if(!_fitArea && value == true) {
				_text = _textMesh.text;
				gameObject.AddComponent<BoxCollider>();
			} else if(_fitArea && !value) {
				_textMesh.text = _text;
				DestroyImmediate(gameObject.GetComponent<BoxCollider>());
			}
			
			_fitArea = value;
			
			if(value) {
				BoxCollider collider = gameObject.GetComponent<BoxCollider>();
				if(collider == null) {
					collider = gameObject.AddComponent<BoxCollider>();
				}
				
				// The collider spans the clip area, and textAnchor later offsets its center.
				collider.size = new Vector2(width, height);
			}
			
		}
	}
	
	TextMesh _textMesh {
		get { return GetComponent<TextMesh>(); }
	}
	
	public float scrollOffset {
		get {
			return _scrollOffset;
		} set {
			// The scroll range is 0 to rendered height minus area height; with rendered height 300
			// and height 70, a value of 250 clamps to 230, and text shorter than the area cannot
			// scroll.
			float ry = GetComponent<Renderer>().bounds.size.y - height;
			if(ry  < 0) ry = 0;
			
			// 범위를 넘는 경우 예외처리
			if(value < 0) {
				value = 0;
			} else if(value > ry) {
				value = ry;
			}
			
			_scrollOffset = value;
			
			GetComponent<Renderer>().sharedMaterial.SetFloat("_MoveYOffset", value + moveStartY);
		}
	}
	#endregion
	#region Method
	/// <summary>
	/// Ensures a TextMesh exists, picks the shader, and reuses the current material unless the
	/// shader differs or forceToCreate is set.
	/// </summary>
	public void UpdateMaterial(bool forceToCreate = false) {
		
		TextMesh textMesh = GetComponent<TextMesh>();
		if(textMesh == null) {
			textMesh = gameObject.AddComponent<TextMesh>();
			textMesh.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
			textMesh.alignment = TextAlignment.Center;
			textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.characterSize = 20;
		}
		
		// Shader Setting
		Shader shader = null;
		// The Mask shader variants are used only in fitArea mode, where clipping is needed.
		if(fontShaderType == FontShaderType.Normal) {
			if(fitArea) {
				shader = Shader.Find("Swift/FontMask");
			} else {
				shader = Shader.Find("Swift/Font");
			}
		} else if(fontShaderType == FontShaderType.Shadow) {
			if(fitArea) {
				shader = Shader.Find("Swift/FontShadowMask");
			} else {
				shader = Shader.Find("Swift/FontShadow");
			}
		}
		
		// Create Material
		if(GetComponent<Renderer>().sharedMaterial == null) {
			GetComponent<Renderer>().sharedMaterial = new Material(shader);
		} else{
			if(GetComponent<Renderer>().sharedMaterial.shader != shader || forceToCreate) {
				GetComponent<Renderer>().sharedMaterial = new Material(shader);
			}
		}
		
		
		// Reads the font atlas from the TextMesh font; a TextMesh added above starts with the
		// built-in Arial.
		GetComponent<Renderer>().sharedMaterial.mainTexture = GetComponent<TextMesh>().font.material.mainTexture;
		
		if(fitArea) {
			// A new material has no _Rect yet, so the anchor is re-applied to write it.
			textAnchor = textAnchor;
		}
	}
	#endregion
	#region Action
	public TextAnchor textAnchor {
		
		get { return _textMesh.anchor; }
		
		set {
			float colliderCenterX= 0;
			float colliderCenterY = 0;
			_textMesh.anchor = value;
			
			if(fitArea) {
				// Right Side Area
				if(_textMesh.anchor == TextAnchor.UpperCenter ||
				   _textMesh.anchor == TextAnchor.UpperLeft ||
				   _textMesh.anchor == TextAnchor.UpperRight
				) {
					// For an upper anchor the text hangs down from the origin; with height 70 the
					// mask runs from 0 to -70 and the collider center sits at y = -35.
					GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(0, -height, 0, 0));
					moveStartY = 0;
					
					colliderCenterY = -height/2;
				} else if(_textMesh.anchor == TextAnchor.MiddleLeft ||
				   _textMesh.anchor == TextAnchor.MiddleCenter ||
				   _textMesh.anchor == TextAnchor.MiddleRight
				) {
					GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(height/2, -height/2, 0, 0));
					moveStartY = 0;
					
				} else if(_textMesh.anchor == TextAnchor.LowerCenter ||
					  _textMesh.anchor == TextAnchor.LowerLeft ||
					  _textMesh.anchor == TextAnchor.LowerRight
				) {
					GetComponent<Renderer>().sharedMaterial.SetVector("_Rect", new Vector4(height, 0, 0, 0));
					moveStartY = 0;
					colliderCenterY = height/2;
				}
				
				if(_textMesh.anchor == TextAnchor.UpperLeft ||
				   _textMesh.anchor == TextAnchor.MiddleLeft ||
				   _textMesh.anchor == TextAnchor.LowerLeft
				) {
					// A left anchor places the area to the right of the origin, so the collider
					// shifts by half the width.
					colliderCenterX = width/2;
					_textMesh.alignment = TextAlignment.Left;
				} else if(_textMesh.anchor == TextAnchor.LowerRight ||
				   _textMesh.anchor == TextAnchor.MiddleRight ||
				   _textMesh.anchor == TextAnchor.UpperRight
				) {
					colliderCenterX = -width/2;
					_textMesh.alignment = TextAlignment.Right;
				} else {
					_textMesh.alignment = TextAlignment.Center;
				}
				
				// The empty catch lets the assignment pass silently when no BoxCollider is
				// present.
				try {
					GetComponent<BoxCollider>().center = new Vector2(colliderCenterX, colliderCenterY);
				} catch {
				}
				
				GetComponent<Renderer>().sharedMaterial.SetFloat("_ScreenHeight", ProjectSettings.SceneHeight/2);
				// Re-assigning re-clamps the offset to the range for the new size and resends it
				// to the shader.
				scrollOffset = scrollOffset;
			}
		}
	}
	
	public FontShaderType fontShaderType {
		get {
			return _fontShaderType;
		}
		set { 
			_fontShaderType = value;
			UpdateMaterial();
		}
	}
	
	public string text {
		get {
			// In fitArea mode the full stored text is returned, not the clipped copy on the mesh.
			if(fitArea) {
				return _text;
			} else {
				return _textMesh.text;
			}
		}
		set {
			if(value == null)
				value = string.Empty;
			
			if(fitArea) { // 클리핑 마스크
				
				_text = value;
				
				if(GetComponent<Collider>() && autoResizeText) {
					_textMesh.text = _text;
					FitSize(GetComponent<BoxCollider>().size);
				} else {
					FitArea();
				}
			} else {
				_textMesh.text = value;
			}
		} 
	}
	
	public int fontSize {
		get { return _textMesh.fontSize; } 
		set { _textMesh.fontSize = value; }
	}
	
	public float characterSize {
		get {
			// A stored size of 0 means none was requested, so the mesh's own size is reported.
			if(_characterSize == 0) {
				return _textMesh.characterSize;
			} else {
				return _characterSize;
			}
		}
		
		set {
			_characterSize = value;
			
			// The requested size is kept separately, so FitSize can always shrink from it instead
			// of from an already reduced value.
			if(autoResizeText && GetComponent<Collider>()) {
				FitSize(GetComponent<BoxCollider>().size);	
			} else {
				_textMesh.characterSize = value;
			}
		}
	}
	
	public Font font {
		get { return _textMesh.font; }
		set { 
			_textMesh.font = value; 
			GetComponent<Renderer>().sharedMaterial.mainTexture = value.material.mainTexture;
		}
	}
	
	public Color textColor {
		get { return _textMesh.color; }
		set { _textMesh.color = value; }
	}
	#endregion
	#region  Init
	
	void Awake() {
		UpdateLocalization();
		
		// When clipping is on, a fresh material is forced, because textAnchor and scrollOffset
		// write per-label values into sharedMaterial.
		UpdateMaterial(fitArea);
	}
	
	public static Label Find(string name) {
		GameObject obj = GameObject.Find(name);
		if(obj != null) {
			return obj.GetComponent<Label>();
		} else {
			return null;
		}
	}
	#endregion
	
	void OnEnable() {
		if(fitArea) {
			FitArea();
		}
	}

	/// <summary>
	/// Rebuilds the visible text from _text one character at a time and measures renderer bounds
	/// after each character.
	/// </summary>
	void FitArea() {
		var textMesh = _textMesh;
		textMesh.text = _text;
		
		// && binds tighter than ||, so this runs on a width overflow, or on a height overflow only
		// when trimming is on.
		if(GetComponent<Renderer>().bounds.size.x > width || 
		   GetComponent<Renderer>().bounds.size.y > height + 10 && trimTextWhenOverflow) {
			textMesh.text = string.Empty;
			
			for(int i = 0; i < _text.Length; i++) {
				textMesh.text = textMesh.text + _text[i];
				
				bool processed = false;
				
				if(GetComponent<Renderer>().bounds.size.x > width) {
					if(_text[i] == ' ') {
						textMesh.text = textMesh.text.Insert(textMesh.text.Length-1, "\n");	
					} else {
						bool newLineInserted = false;
						// Breaks at the last space in the current line; its first position is never
						// chosen.
						for(int j = textMesh.text.Length-1; j > 0 && textMesh.text[j-1] != '\n'; j--) {
							if(textMesh.text[j] == ' ') {
								textMesh.text = textMesh.text.Insert(j, "\n");
								newLineInserted = true;
								break;
							}
						}
						
						// A word with no space before it is broken just before its last character.
						if(!newLineInserted) {
							textMesh.text = textMesh.text.Insert(textMesh.text.Length-1, "\n");
						}
					}
					
					processed = true;
				}
				
				if(trimTextWhenOverflow) {
					// Drops three characters, and one more if a newline was just inserted, to make
					// room for "..." and then stops.
					if(GetComponent<Renderer>().bounds.size.y > height + 10) {
						// Substring throws when fewer characters remain than it removes; the catch
						// then leaves the text as is.
						try {
							textMesh.text = textMesh.text.Substring(0, textMesh.text.Length-3);
							
							if(processed) {
								textMesh.text = textMesh.text.Substring(0, textMesh.text.Length-1);
							}
							
							textMesh.text += "...";
						} catch {
						}
						
						break;
					}
				}
			}
		}
	}
	
	#region Create Method
	public static Label Create(string name, string text = null, Font font = null, int characterSize = 70, Transform parent = null) {
		GameObject obj = new GameObject();
		Label label = obj.AddComponent<Label>();
		label.name = name;

		if(font != null) {
			label.font = font;
		}
		
		// fontSize is fixed at 100, and characterSize then scales the glyphs in world units.
		label.fontSize = 100;
		label.characterSize = characterSize;
		
		if(text != null)
			label.text = text;
		
		if(parent != null) {
			label.transform.parent = parent;
		}
		
		return label;
	}
	#endregion
	/// <summary>
	/// Runs only in play mode with a non-empty key; a returned size of 0 or less keeps the current
	/// character size.
	/// </summary>
	public void UpdateLocalization() {
		if(localizationKey != null && localizationKey != string.Empty 
			&& Application.isPlaying
		) {
			text = Language.GetLocalizedText(localizationKey);
			float size = Language.GetLocalizedSize(localizationKey);
			if(size > 0) {
				characterSize = size;
			}
			
			FontStyle style = Language.GetLocalizedStyle(localizationKey);
			GetComponent<TextMesh>().fontStyle = style;
		}
	}
	
	#region Scroll
	/// <summary>
	/// Stops any coasting so a new press halts the scroll.
	/// </summary>
	void OnDown() {
		moveOffset = 0;
		StopCoroutine("MoveAcceleration");
		
		isMoved = false;
	}
	
	void OnMove(Vector2 pos) {
		if(isMoved) {
			moveOffset = pos.y - _lastPosY;
			// The finger's y delta since the last move is added to the offset directly, and the
			// setter clamps it.
			scrollOffset += moveOffset;
		}
		
		_lastPosY = pos.y;
		isMoved = true;
	}
	
	void OnUpOutSide(Vector2 pos) {
		OnUp(pos);
	}
	
	void OnUp(Vector2 pos) {
		// Started by name so that StopCoroutine("MoveAcceleration") in OnDown can stop it.
		StartCoroutine("MoveAcceleration");
	}
	
	/// <summary>
	/// Every 0.01 s the velocity is divided by 1.2 and applied; a release delta of 10 moves 8.33,
	/// 6.94 and so on, about thirteen steps, until it falls to 1 or below.
	/// </summary>
	IEnumerator MoveAcceleration() {
		while(Mathf.Abs(moveOffset) > 1) {
			moveOffset /= 1.2f;
			scrollOffset += moveOffset;
							
			yield return new WaitForSeconds(0.01f);
		}
	}
	#endregion
	
	/// <summary>
	/// Resets to the requested size, then scales by the tighter of the two fit ratios; with size
	/// (200, 70) and bounds (400, 50) the scale is min(0.5, 1.4) = 0.5. Scales of 1 or more leave
	/// the size unchanged, so text is only ever shrunk.
	/// </summary>
	public void FitSize(Vector2 size) {
		// With no size requested, the mesh's own size is taken as the one to shrink from.
		if(_characterSize == 0) {
			_characterSize = _textMesh.characterSize;
		}
		_textMesh.characterSize = _characterSize;
		
		float scale = Mathf.Min(size.x / GetComponent<Renderer>().bounds.size.x, size.y / GetComponent<Renderer>().bounds.size.y);
		
		if(scale < 1) {
			_textMesh.characterSize = _characterSize * scale;
		}
	}
}
