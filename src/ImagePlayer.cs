/*
 * Plays textures as a frame animation on the object's ImageView, or on its Button when there is no
 * ImageView. Frames come from textureList or, when that is empty, from Resources by appending 1,
 * 2, 3 and so on to imagePath until a load fails. Play starts a coroutine that shows one frame per
 * timeBetweenFrames seconds and calls Stop at the end, which can put back the texture saved in
 * Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImagePlayer : MonoBehaviour {
    private ImageView imageView;
    private Button button;

    [HideInInspector]
    public bool loop = false;
    [SerializeField]
    [HideInInspector]
    public bool playOnAwake = true;
    [HideInInspector]
    public string imagePath = string.Empty;
    [HideInInspector]
    public bool keepImageOnStop = true;
    [HideInInspector]
    public float timeBetweenFrames = .35f;       // time between frames (s)

    public Texture2D[] textureList;     // the textureList to play as a movie
    [SerializeField][HideInInspector]
    private Texture2D savedTexture;

    void Awake()
    {
        imageView = GetComponent<ImageView>();
        button = GetComponent<Button>();

        // Saved before any frame is shown, so Stop can restore the original image.
        if (imageView != null)
            savedTexture = imageView.texture;
        else if (button != null)
            savedTexture = button.texture;

        if (playOnAwake)
            Play();
    }

    Texture2D texture
    {
        set
        {
            if (imageView != null)
                imageView.texture = value;
            else if (button != null)
                button.texture = value;
        }
    }

    /// <summary>
    /// Returns null for an empty path or when no frame loads; e.g. "anim/walk" loads anim/walk1,
    /// anim/walk2 and so on up to the first missing number.
    /// </summary>
    public static Texture2D[] TextureListFromPath(string imagePath)
    {
        if (imagePath == string.Empty) return null;

        List<Texture2D> textureList = new List<Texture2D>();

        int imageIndex = 1;
        while (true)
        {
            string tempPath = imagePath + imageIndex;
            Texture2D tempTexture = Resources.Load(tempPath) as Texture2D;
            if (tempTexture == null)
                break;

            textureList.Add(tempTexture);
            imageIndex++;
        }

        if (textureList.Count > 0)
            return textureList.ToArray();

        //如果是打开带帧数的图像文件，但是由于我们日常工作中的习惯，不小心把末尾数字的图片名称写出错了，
        //一定要求美工再去改图片的名称有点麻烦。那么我们就自行检测“带不带最后一位数字的图片”。
        if (imagePath.Substring(imagePath.Length - 1, 1).Equals("1"))
        {
            // A path such as "anim/walk1" is retried as "anim/walk"; any other path is retried
            // unchanged and finds nothing again.
            imagePath = imagePath.Substring(0, imagePath.Length - 1);
        }
        int retryIndex = 1;
        while (true)
        {
            string tempPath = imagePath + retryIndex;
            Texture2D tempTexture = Resources.Load(tempPath) as Texture2D;
            if (tempTexture == null)
                break;

            textureList.Add(tempTexture);
            retryIndex++;
        }
        if (textureList.Count > 0)
            return textureList.ToArray();

        return null;
    }

    bool LoadTextureList()
    {
        // A list set in the Inspector wins over imagePath.
        if (textureList != null && textureList.Length > 0) return true;
        if (imagePath == null)
            return false;
        if (imagePath.Equals(string.Empty))
            return false;

        textureList = TextureListFromPath(imagePath);

        if (textureList != null && textureList.Length > 0) return true;

        return false;
    }

    public void Play()
    {
        if (LoadTextureList())
            StartCoroutine(Playing());
    }

    /// <summary>
    /// Lets a caller's coroutine wait for the animation to finish; with no frames it waits one
    /// frame.
    /// </summary>
    public IEnumerator PlayInCoroutine()
    {
        if (LoadTextureList())
            yield return StartCoroutine(Playing());
        else
            yield return null;
    }

    IEnumerator Playing()
    {
        int currentIndex = 0;
        int textureCount = textureList.Length;

        // With loop set this does not end by itself; the modulo wraps the index, e.g. 3 frames
        // show 0, 1, 2, 0, 1.
        while (currentIndex < textureCount || loop)
        {
            texture = textureList[currentIndex % textureCount];

            yield return new WaitForSeconds(timeBetweenFrames);

            currentIndex++;
        }

        Stop();
    }

    public void Stop()
    {
        if (textureList == null)
            return;

        StopAllCoroutines();

        // With keepImageOnStop false, the last frame shown is replaced by the saved texture.
        if (!keepImageOnStop)
            texture = savedTexture;
    }

}
