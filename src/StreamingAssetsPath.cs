/*
 * Exposes Unity's streaming assets folder path as a static property.
 */
using UnityEngine;

public class StreamingAssetsPath{
	public static string path {
		get{ return Application.streamingAssetsPath; }
	}
}
