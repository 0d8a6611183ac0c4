/*
 * Combines a background image, drawn by this object's own renderer, with a foreground ProgressBar
 * child named "progressBar". Awake creates or rebuilds that child. Most properties here write to
 * both objects so their mesh types, widths and fixed edges stay matched. Progress is clamped to
 * 0–1 and passed on to the bar. An animated change moves the same "progress" property by name
 * through SWAnimator.
 */
using UnityEngine;
using System;

public class ProgressView : View
{

	[HideInInspector][SerializeField] private Texture2D _progressFGTexture;
	public Texture2D progressFGTexture{
		set{
			this._progressFGTexture = value;
		    // Needs progressBar to exist already, which Awake makes sure of.
		    progressBar.texture = value;
		}
		get{
			return _progressFGTexture;
		}
	}
	[HideInInspector][SerializeField] private Texture2D _progressBGTexture;
	public Texture2D progressBGTexture{
		set{
			this._progressBGTexture = value;
			GetComponent<Renderer>().sharedMaterial.mainTexture = value;
			// With no background image, the background renderer is switched off.
			GetComponent<Renderer>().enabled = value!=null;
		}
		get{
			return _progressBGTexture;
		}
	}

	[SerializeField][HideInInspector]
	private bool _extendableTexture=false;
	
	public bool extendableTexture
	{
		get{
			return _extendableTexture;
		}
		set{
			_extendableTexture = value;
			if(value)
			{
				this.meshType = MeshType.Extendable;
				this.progressBar.meshType = MeshType.Extendable;
				// Extendable mode shows progress through the bar's width, so the x scale left by
				// Normal mode is cleared.
				progressBar.transform.localScale = Vector3.one;
			}else{
				this.meshType = MeshType.Normal;
				this.progressBar.meshType = MeshType.Normal;
				// Normal mode crops the full width by its x scale.
				progressBar.width = maxWidth;
			}

            UpdateMesh(true);
			progressBar.UpdateMesh();
			// The bar shows the current progress in the new mode.
			progress = progress;
		}
	}

	
	[SerializeField][HideInInspector]
	private float _maxWidth = 100;
	
	/// <summary>
	/// 最大长度
	/// </summary>
	public float maxWidth
	{
		get{
			return _maxWidth;
		}
		set{
			_maxWidth = value;
			// Both objects take the full width; the bar then narrows itself by progress in
			// Extendable mode.
			width = _maxWidth;
			progressBar.maxWidth = value;
			progressBar.width = _maxWidth;
		}
	}
	
	
	/// <summary>
	/// 始终保持固定宽度的长度
	/// </summary>
	public float extendFixedWidth{
		get{
			return base.extendFixedWidth;
		}
		set{
			base.extendFixedWidth = value;
			progressBar.extendFixedWidth = value;
			
		}
	}
	
	/// <summary>
	/// 始终保持固定高度的长度
	/// </summary>
	public float extendFixedHeight{
		get{
			return base.extendFixedHeight;
		}
		set{
			base.extendFixedHeight = value;
			progressBar.extendFixedHeight = value;
		}
	}
	
	[SerializeField][HideInInspector] private float _progress;
	/// <summary>
	/// Out-of-range values are clamped, so 1.4 becomes 1 and -0.2 becomes 0, before the bar is
	/// updated.
	/// </summary>
	public float progress{
		set{
			if(value<0){
				value=0;
			}else if(value>1){
				value=1;
			}
			_progress = value;
			progressBar.UpdateProgress(_progress);
		}
		get{
			// A NaN value is read back as 0 and stored that way.
			if(float.IsNaN(_progress))
			{
				_progress = 0;
			}
			return _progress;
		}
	}
	
	/// <summary>
	/// 模拟进度 用于动画
	/// </summary>
	[SerializeField][HideInInspector] private float _fakeProgress;
	
	/// <summary>
	/// 设置进度时播放动画
	/// </summary>
	/// <param name="progress">Progress.</param>
	/// <param name="duration">Duration.</param>
	public void SetProgressAnimated(float progress, float duration = 0.3f)
	{
		// Any running animation on this view is removed first, so two tweens never fight over
		// progress.
		SWAnimator.RemoveAnimation (this);
		SWAnimator.DoAnimation (this, "progress", progress, duration, AnimatorEaseType.Linear);
	}
	
	[HideInInspector]
	public ProgressBar progressBar;



	public int progressBlock
	{
		set{
			progressBar.progressBlock = value;
		}
		get{
			return progressBar.progressBlock;
		}
	}
	
	
	public bool reverseProgress
	{
		get{
			return progressBar.isReverseProgress;
		}
		set{
			progressBar.isReverseProgress = value;
			// Assigning progress to itself makes the bar redraw its scale and UVs for the new
			// direction.
			this.progress = progress;
		}
	}
	/// <summary>
	/// Order matters: the material comes first, then the bar, which the texture and progress
	/// setters need. Then sizing runs, and finally the serialized progress and background are
	/// pushed back through their setters.
	/// </summary>
	void Awake ()
	{
		anchorPoint = new Vector2(0.5f,0.5f);
		// Outside play mode a new material is always made; in play an existing one is reused.
		CreateMaterial (!Application.isPlaying);
		CreateProgressBar ();
		SizeToFit (sizeForFit);
		progress = progress;
		progressBGTexture = progressBGTexture;
	}
	
	#region material
	
	
	/// <summary>
	/// 创建材质
	/// </summary>
	/// <param name="forceCreate">If set to <c>true</c> force create.</param>
	public void CreateMaterial (bool forceCreate = false)
	{
		if (gameObject.GetComponent<MeshRenderer> () == null) {
			gameObject.AddComponent<MeshRenderer> ();
		}
		Shader sharder = null;
		// An existing material's shader is kept, so a custom shader survives rebuilding.
		if (GetComponent<Renderer>().sharedMaterial != null) {
			sharder = GetComponent<Renderer>().sharedMaterial.shader;
		} else {
			sharder = Shader.Find ("Swift/TextureAlpha");//透明底Unity4默认材质，应该也是最快的吧
		}
		
		if (GetComponent<Renderer>().sharedMaterial == null || forceCreate) {
			GetComponent<Renderer>().sharedMaterial = new Material (sharder);
			GetComponent<Renderer>().sharedMaterial.mainTexture = this._progressBGTexture;
		}
	}
	
	
	/// <summary>
	/// 根据图片大小来调整物理位置
	/// </summary>
	public void SizeToFit (float s = 1)
	{
        try
        {
		sizeForFit = s;
		//如果背景图存在则把背景图当作边界来设置大小
		if (progressBGTexture != null) {
			Vector2 bgSize = new Vector2 (progressBGTexture.width, progressBGTexture.height);
			if(meshType== MeshType.Normal)
			{
				this.width = bgSize.x / s;
				this.height = bgSize.y / s;
			}else{
				// In extendable mode the width comes from maxWidth and not from the image, so
				// maxWidth is reassigned to push the width to both objects.
				this.maxWidth = maxWidth;
				this.height = bgSize.y / s;
			}


			UpdateMesh(true);

		} 

		else if (progressFGTexture != null) {//否则以前景图为准
			Vector2 size = new Vector2 (progressFGTexture.width, progressFGTexture.height);
			if(this.meshType==MeshType.Normal)
			{
				this.width = size.x / s;
				this.height = size.y / s;
			}else{
				maxWidth = maxWidth;
				this.height = size.y / s;
			}
			
			
			UpdateMesh(true);
		}
        }
        catch
        {
        }
	}
	#endregion
	
	#region progressbar
	
	/// <summary>
	/// 创建进度条
	/// </summary>
	protected void CreateProgressBar ()
	{
		// The reverse and block settings are read from any existing bar before it may be
		// destroyed, so they carry over to a new one.
		var p = transform.Find ("progressBar");
		if (p != null) {
			progressBar = p.GetComponent<ProgressBar> ();
		}
		bool isReverse = false;
		int progressBlock = 1;
		if (progressBar != null) {
			isReverse = progressBar.isReverseProgress;
			progressBlock = progressBar.progressBlock;
		}
		// In the editor the child is always rebuilt; in play the existing one is reused.
		if (!Application.isPlaying && p != null) {
			DestroyImmediate (p.gameObject);
			p = null;
		}
		if (p == null) {
			var go = new GameObject ("progressBar");
			go.transform.parent = transform;
			progressBar = go.AddComponent<ProgressBar> ();
			progressBar.transform.localPosition = new Vector3 (0, 0, -1);
			progressBar.texture = progressFGTexture;
			progressBar.meshType = this.meshType;
			// Placeholder size, used only until SizeToFit below.
			progressBar.width = 10;
			progressBar.height = 10;
			if (progressFGTexture != null) {
				progressBar.SizeToFit (sizeForFit);
			} else {
				progressBar.SizeToFit ();
			}
		} else {
			progressBar = p.GetComponent<ProgressBar>();
		}
		
		
		progressBar.extendFixedHeight = extendFixedHeight;
		progressBar.extendFixedWidth = extendFixedWidth;
		progressBar.maxWidth = maxWidth;
		progressBar.isReverseProgress = isReverse;
		progressBar.progressBlock = progressBlock;

		// A rotated child would no longer line up with the background.
		progressBar.transform.localRotation = Quaternion.identity;
	}
	#endregion
	
	
	/// <summary>
	/// 根据名字返回一个ProgressView对象
	/// </summary>
	public static ProgressView Find (string name)
	{
		// Returns null if no object has that name or if it has no ProgressView.
		var go = GameObject.Find (name);
		if (go != null) {
			return go.GetComponent<ProgressView>();
		}
		return null;
	}
}
