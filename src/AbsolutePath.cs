using UnityEngine;
using System.IO;

public class AbsolutePath : MonoBehaviour{

	public static string GetPath(string fileNameOrPath){
		if(string.IsNullOrEmpty(fileNameOrPath)){
			return string.Empty;
		}
		string fullFilePath = null;
		if(fileNameOrPath.StartsWith("/") || fileNameOrPath.StartsWith("file://") || fileNameOrPath.StartsWith("jar:")){
			fullFilePath = fileNameOrPath;
		}else{
			fullFilePath = Application.persistentDataPath + "/" + fileNameOrPath;
		}
		// Creates the parent folder, ignoring any error.
		try{
			if(!Directory.Exists(Path.GetDirectoryName(fullFilePath))){
				Directory.CreateDirectory(Path.GetDirectoryName(fullFilePath));
			}
		}catch{

		}
		return fullFilePath;
	}
}
