/*
 * Static shortcuts to Unity's streaming assets, persistent data (with a trailing slash) and
 * temporary cache folders.
 */
using UnityEngine;

public class AppPath{

    public static string streamingAssetsPath{
		get{
			return Application.streamingAssetsPath;
		}
	}
	public static string documentPath{
        get{
			return Application.persistentDataPath + "/";
		}
	}

	public static string temporaryCachePath{
		get{
			return UnityEngine.Application.temporaryCachePath;
		}
	}
}
