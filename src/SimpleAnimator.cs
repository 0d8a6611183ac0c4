/*
 * Cycles the ImageView's texture through textures every 0.2 s while enabled; enabling restarts the
 * loop, disabling stops it, and the frame index i carries over between runs.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ImageView))]
public class SimpleAnimator : MonoBehaviour {
	public Texture2D[] textures;
	ImageView image;
	int i = 0;

	Coroutine loadingAnimation;

	void Awake () {
		image = GetComponent<ImageView>();
	}

	IEnumerator Animating()
	{
		while (true)
		{
			image.texture = textures[i++];
			if (i >= textures.Length)
			{
				i = 0;
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	void OnEnable()
	{
		if (loadingAnimation != null)
		{
			StopCoroutine(loadingAnimation);
		}
		loadingAnimation = StartCoroutine(Animating());
	}

	void OnDisable()
	{
		StopCoroutine(loadingAnimation);
		loadingAnimation = null;
	}
}
