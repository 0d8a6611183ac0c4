/*
 * Keeps downloaded textures as PNG files in the temporary cache folder, with a JSON index that
 * maps each URL to its file name. The index is read once, on first use, and kept in a static
 * field. After every save the whole index is written back. LoadTexture only finds a URL that
 * SaveCacheData has already recorded.
 */
using System;
using UnityEngine;
using System.IO;

public class TextureCache : MonoBehaviour
{
	static JsonData _textureCacheData; // {"URL":{"file":"filename"}, URL2:{"file":"filename2"}, ...}을 담고 있는 Json Data
	static JsonData textureCacheData {
		get {
			if (_textureCacheData == null) {
				// If the index file can't be read, the check below starts with an empty index.
				_textureCacheData = JsonData.ReadFromFile (AppPath.temporaryCachePath + "DownlaodTextureCache.json");
			}
			if (_textureCacheData == null) {
				_textureCacheData = new JsonData (JsonType.OBJECT);
			}
			return _textureCacheData;
		}
	}

	static string CachePath {
		get {
			string localpath = AppPath.temporaryCachePath + "DownlaodTextureCache/";
			// Creates the folder on demand, so writes don't fail on first use.
			if (!Directory.Exists (localpath)) {
				Directory.CreateDirectory (localpath);
			}
			return localpath;
		}
	}

	public static void SaveCacheData (string url, Texture2D texture)
	{
		JsonData jd = textureCacheData [url];
		if (jd == null) {
			int randomNum = 0;
			do {
				// Picks a random eight-digit name, and picks again while a file with that name
				// exists.
				randomNum = UnityEngine.Random.Range (10000000, 99999999);
			} while(File.Exists (CachePath + randomNum + ".png")); //그외에는 랜덤 이름으로 임시 Cache이미지를 저장한다
			File.WriteAllBytes (CachePath + randomNum + ".png", texture.EncodeToPNG ());

			JsonData j = new JsonData (JsonType.OBJECT);
			j ["file"] = new JsonData (randomNum + ".png");
			textureCacheData [url] = j;
		} else {
			// A URL that is already cached overwrites its existing file under the same name.
			File.WriteAllBytes (CachePath + jd ["file"], texture.EncodeToPNG ());
		}
		File.WriteAllText (AppPath.temporaryCachePath + "DownlaodTextureCache.json", textureCacheData.JsonEncode ()); //변경된 DATA를 파일로 저장한다		
	}
	
	public static Texture2D LoadTexture (string url)
	{
		JsonData jd = textureCacheData [url];
		//파일에서 data가 있으면 data를 읽어서 return
		if (jd != null) { //파일에 캐시정보가 있을경우.
			return TextureUtility.LoadTexture (CachePath + jd ["file"]);
		}
		return null;
	}
	
}
