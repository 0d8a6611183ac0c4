/*
 * Shows a texture on a mesh and spins it about its Z axis as a loading indicator. CreateMaterial
 * makes sure a MeshRenderer and a shared material exist before the texture setter pushes the
 * stored texture into that material, so Awake runs it before UpdateMesh. The animating setter
 * starts or stops the DoSpinAnimation coroutine by name and, when hidesWhenStopped is set, ties
 * visibility to that state. SizeToFit reads the material's texture size to set the view's width
 * and height.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 进度条，加载时转圈效果
/// </summary>
public class ActivityIndicatorView : View
{
    #region Data
    /// <summary>
    /// Kept serialized so the assigned texture survives saving; the texture property writes it into
    /// the material.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Texture2D _texture;     // 进度条图片

    [HideInInspector]
    [SerializeField]
    private bool _isAnimating;      //是否正在动画中

    [HideInInspector]
    public bool hidesWhenStopped = true;    //当不在动画中时是否自动隐藏
    /// <summary>
    /// Degrees turned on each coroutine step. A step waits 0.01 s, and a wait can only end on a
    /// frame, so at usual frame rates this works out to about one step per frame.
    /// </summary>
    [HideInInspector]
    public float spinSpeed = -15f;          //旋转速度
    #endregion



    /// <summary>
    /// 显示的图片
    /// </summary>
    public Texture2D texture
    {
        // Writes to sharedMaterial, so every renderer using that material changes too; a null
        // value puts clearTexture on the material instead.
        set
        {
            _texture = value;
            if (value != null)
            {
                GetComponent<Renderer>().sharedMaterial.mainTexture = _texture;
            }
            else
            {
                GetComponent<Renderer>().sharedMaterial.mainTexture = clearTexture;
            }
        }
        get
        {
            return _texture;
        }
    }

    /// <summary>
    /// 设置是否正在动画中
    /// </summary>
    public bool animating
    {
        set
        {
            // Stopping before starting keeps at most one spin loop running when true is assigned
            // repeatedly.
            if (value)
            {
                hidden = false;
                _isAnimating = true;
                StopCoroutine("DoSpinAnimation");
                StartCoroutine("DoSpinAnimation");
            }
            else
            {
                _isAnimating = false;
                // Hiding on stop happens only with hidesWhenStopped; otherwise the indicator stays
                // visible at its last angle.
                if (hidesWhenStopped)
                {
                    hidden = true;
                }
                StopCoroutine("DoSpinAnimation");
            }
            _isAnimating = value;
        }
        get
        {
            return _isAnimating;
        }
    }

    /// <summary>
    /// 转圈效果
    /// </summary>
    private IEnumerator DoSpinAnimation()
    {
        // Loops until the animating setter stops it or the object is deactivated.
        while (true)
        {
            transform.Rotate(0, 0, spinSpeed);
            yield return new WaitForSeconds(0.01f);
        }
    }

    private bool isAnimating
    {
        get
        {
            return _isAnimating;
        }
    }


    /// <summary>
    /// 初始化并直接创建材质管理器，创建一个可以使用的纹理图片材质
    /// </summary>
    public void CreateMaterial(bool forceCreate = false)
    {
        // Adds a MeshRenderer when none exists so the renderer lookups below find one.
        if (GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
        Shader shader = GetShaderByRenderMode(RenderMode.RGBA);
        //如果没有材质球，则创建一个默认的
        if (GetComponent<Renderer>().sharedMaterial == null || forceCreate)
        {
            // With forceCreate a fresh material replaces any existing one; Awake passes true
            // outside play mode.
            GetComponent<Renderer>().sharedMaterial = new Material(shader);
        }

        //将进度条图片赋值给进度条
        texture = texture;
    }

    /// <summary>
    /// 重新定义进度条大小
    /// </summary>
    public void SizeToFit(float s = 1.0f)
    {
        // The view size is the texture's pixel size divided by s, e.g. a 256x128 texture with s =
        // 2 gives width 128 and height 64. Any exception inside is swallowed and leaves the size
        // as it was.
        try
        {
            if (GetComponent<Renderer>().sharedMaterial.mainTexture != null)
            {
                Vector2 sizeInPixels = new Vector2(GetComponent<Renderer>().sharedMaterial.mainTexture.width,
                                                   GetComponent<Renderer>().sharedMaterial.mainTexture.height);
                width = sizeInPixels.x / s;
                height = sizeInPixels.y / s;

                // Scale is reset to one so width and height alone decide the size before the mesh
                // is rebuilt.
                transform.localScale = new Vector3(1f, 1f, 1f);
                UpdateMesh(true);
            }
        }
        catch
        {

        }
    }


    /// <summary>
    /// 最大尺寸适配
    /// </summary>
    public void SizeToFit(Vector2 maxSize)

    {
        // The larger of the two texture-to-limit ratios becomes the divisor, so the result fits
        // inside maxSize with the texture's aspect; e.g. 400x200 into 100x100 gives ratios 4 and
        // 2, scale 4, size 100x50, and 50x25 gives scale 0.5, size 100x50.
        if (GetComponent<Renderer>().sharedMaterial.mainTexture != null)
        {
            float scale = GetComponent<Renderer>().sharedMaterial.mainTexture.width / maxSize.x;
            if (scale < GetComponent<Renderer>().sharedMaterial.mainTexture.height / maxSize.y)
            {
                scale = GetComponent<Renderer>().sharedMaterial.mainTexture.height / maxSize.y;
            }
            SizeToFit(scale);
        }
    }

    void Awake()
    {
        if (!Application.isPlaying) //是否在编辑器状态中
        {
            CreateMaterial(true);
        }
        else
        {
            CreateMaterial(false);
        }
        UpdateMesh(false);
        if (GetComponent<Renderer>().sharedMaterial.mainTexture != null)
        {
            GetComponent<Renderer>().sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        }
        // Starts hidden only in play mode, so the indicator stays visible while editing.
        if (hidesWhenStopped && Application.isPlaying)
        {
            hidden = true;
        }
    }

    /// <summary>
    /// 查找对象
    /// </summary>
    static public ActivityIndicatorView Find(string name)
    {
        // Returns null when no object has that name or the object carries no
        // ActivityIndicatorView.
        GameObject o = GameObject.Find(name);
        if (o != null)
        {
            return o.GetComponent<ActivityIndicatorView>();
        }
        return null;
    }

}
