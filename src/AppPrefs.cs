/*
 * Keeps app preferences in one JSON object saved as AppPrefs.json under the persistent data path.
 * The object is loaded lazily on first use and rewritten whole by every setter, by DeleteAll and
 * by a successful LoadData. Keys are dotted paths: "audio.music.volume" names field volume inside
 * object music inside object audio. Getters find the parent object with GetInnerData and return
 * their default when any part is missing. Setters get it from SetInnerData, which builds missing
 * parents.
 */
using UnityEngine;
using System.IO;

public class AppPrefs : MonoBehaviour {


    static string filePath = AppPath.documentPath + "/AppPrefs.json";

    /// <summary>
    /// Root object cached after the first load; null means it has not been loaded yet.
    /// </summary>
    static JsonData _jd = null;

    static JsonData jd{
        get{
            if(_jd == null){
                string p = filePath;
                // A missing file is written as "{}" at once and the store starts empty.
                if(File.Exists(p)){
                    var content = File.ReadAllText(p);
                    
                    _jd = JSON.JsonDecode(content);
                }else{
                    File.WriteAllText(p, "{}");
                    _jd = new JsonData(JsonType.OBJECT);
                }                      
            }
            return _jd;
        }
    }

    static void SaveData(){
        File.WriteAllText(filePath, jd.JsonEncode());
    }

    /// <summary>
    /// True when the leaf exists with any value type; a missing parent object gives false.
    /// </summary>
    public static bool HasKey(string key){
        var data = GetInnerData(key);
        if(data == null)return false;
        if(data[GetLastKey(key)] != null){
            return true;
        }else{
            return false;
        }
    }

	public static void SetInt(string key, int value){
        var data = SetInnerData(key);
        
		// Ints are stored as doubles like floats, and GetInt converts back with ToInt; for example
		// SetInt("a.b", 5) stores 5.0 under b inside a.
		data[GetLastKey(key)] = new JsonData((double)value);

        SaveData();
	}

	public static int GetInt(string key, int defaultValue = 0){
        var data = GetInnerData(key);
        if(data == null)return defaultValue;
        if(data[GetLastKey(key)] != null){
            return data[GetLastKey(key)].ToInt();
        }else{
            return defaultValue;
        }
	}

	public static void SetBool(string key, bool value){
        var data = SetInnerData(key);
        data[GetLastKey(key)] = new JsonData(value);
        SaveData();
	}

	public static bool GetBool(string key, bool defaultValue = false){
        var data = GetInnerData(key);
        if(data == null)return defaultValue;
        if(data[GetLastKey(key)] != null){
            return data[GetLastKey(key)].ToBool();
        }else{
            return defaultValue;
        }
	}

	public static void SetString(string key, string value){
        var data = SetInnerData(key);
        data[GetLastKey(key)] = new JsonData(value);
        SaveData();
	}
	public static string GetString(string key, string defaultValue = null){
        var data = GetInnerData(key);
        if(data == null)return defaultValue;
        if(data[GetLastKey(key)] != null){
            return data[GetLastKey(key)].ToString();
        }else{
            return defaultValue;
        }
	}

	public static void SetFloat(string key, float value){
        var data = SetInnerData(key);
        data[GetLastKey(key)] = new JsonData((double)value);
        SaveData();
	}

	public static float GetFloat(string key, float defaultValue = 0){
        var data = GetInnerData(key);
        if(data == null)return defaultValue;
        if(data[GetLastKey(key)] != null){
            return data[GetLastKey(key)].ToFloat();
        }else{
            return defaultValue;
        }
	}


    public static void SetJsonData(string key, JsonData jd){
        var data = SetInnerData(key);
        if(jd == null){
            // Null removes the leaf, but SetInnerData has already created any missing parent
            // objects, and those are saved.
            data.RemoveKey(GetLastKey(key));
        }else{
             data[GetLastKey(key)] = jd;
        }
        SaveData();
    }

    public static JsonData GetJsonData(string key, JsonData defaultValue = null){
        var data = GetInnerData(key);
        if(data == null)return defaultValue;
        if(data[GetLastKey(key)] != null){
            return data[GetLastKey(key)];
        }else{
            return defaultValue;
        }
    }

    /// <summary>
    /// An object counts its keys, any other existing value counts as 1, and a missing one as 0.
    /// </summary>
    public static int GetKeyCount(string keyGroup){
        var data = GetInnerData(keyGroup);
        if(data == null)return 0;
        var data2 = data[GetLastKey(keyGroup)];
        if(data2 != null){
            if(data2.type == JsonType.OBJECT){
                return data2.keys.Count;
            }else{
                return 1;
            }
        }else{
            return 0;
        }
    }
    
    /// <summary>
    /// "a.b.c" gives "c"; a key without dots is its own leaf and lives in the root.
    /// </summary>
    static string GetLastKey(string key){
        var arr = key.Split('.');
        return arr[arr.Length - 1];
    }

    /// <summary>
    /// Walks every segment but the last, creating each missing parent and replacing any parent that
    /// isn't an object. Example: with root {"a": 3}, key "a.b.c" replaces a with an empty object,
    /// adds b inside it and returns b for the caller to write c.
    /// </summary>
    static JsonData SetInnerData(string key){
        var jd = AppPrefs.jd;
        var arr = key.Split('.');
        for(var i = 0; i < arr.Length - 1; i ++){
            var jd2 = jd;
            jd = jd[arr[i]];
            if(jd == null || jd.type != JsonType.OBJECT){
                jd = jd2;
                jd[arr[i]] = new JsonData(JsonType.OBJECT);
                jd = jd[arr[i]];
            }
        }
        return jd;
    }

    /// <summary>
    /// Read-only walk: it returns null as soon as a parent is missing and never changes the store.
    /// </summary>
    static JsonData GetInnerData(string key){
        var jd = AppPrefs.jd;
        var arr = key.Split('.');
        for(var i = 0; i < arr.Length - 1; i ++){
            jd = jd[arr[i]];
            if(jd == null)return null;
        }
        return jd;
    }

    public static void DeleteAll(){
        _jd = new JsonData(JsonType.OBJECT);
        SaveData();
    }

    public static string ExportData(){
        return jd.JsonEncode(); 
    }

    /// <summary>
    /// Replaces the whole store; if decoding throws, the current data stays and nothing is written.
    /// </summary>
    public static void LoadData(string jsonString){
        try{
            _jd = JSON.JsonDecode(jsonString);
        }catch{
            return;
        }
        SaveData();
    }
}
