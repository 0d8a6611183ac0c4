/*
 * Looks up localized text, font size and font style in a JSON resource that is loaded once, on
 * first use. A key is a dotted path into that JSON, and "$" stands for the current scene name. The
 * entry the path reaches holds one value per language code, plus optional code_size and code_style
 * variants. The language comes from PlayerPrefs, or else from the system language, and any change
 * to it is saved back. UpdateLocalization then refreshes the UI components that show localized
 * content.
 */
using UnityEngine;

//Language with internationalization support
public class Language {
	static bool isInited= false;
	
	//Language list
	static string[] supportedLanguageArray {
		get {
			return ProjectSettings.supportedLanguages;
		}
	}
	
	//Update language setting
	static void UpdateCulture() {
	}
	
	static string _currentLanguage;
	public static string currentLanguage {
		get {
			Init();
			return _currentLanguage;	
		}
		set {
			_currentLanguage= value;
			PlayerPrefs.SetString("language", value)		;
			UpdateCulture();
		}
	}
	
	static JsonData langJsonData;
	
	//Init language module
	static void Init() {
		if (isInited) {
			return;
		}
		isInited= true;
		// If the resource is missing, the lookup methods log an error and return a default value.
		langJsonData= JSON.JsonDecodeFromResource("languagetext");

		_currentLanguage= PlayerPrefs.GetString("language", string.Empty);
		// A system language not listed here leaves the code empty. Text lookups then fall back to
		// the first supported language, and languageIndex returns 0.
		if (_currentLanguage== string.Empty) {
			SystemLanguage sl = Application.systemLanguage;
			if (sl == SystemLanguage.English) {
				_currentLanguage= "en";
			} else if (sl == SystemLanguage.French) {
				_currentLanguage= "fr";
			} else if (sl == SystemLanguage.Chinese) {
				_currentLanguage= "cn";
			} else if (sl == SystemLanguage.German) {
				_currentLanguage= "ge";
			} else if (sl == SystemLanguage.Japanese) {
				_currentLanguage= "jp";
			}
		}
		UpdateCulture();
	}

	//Return a localized text
	public static string GetLocalizedText(string key) {
		
		// Example: in a scene named Menu, the key "$title" becomes "Menu.title", which walks
		// langJsonData["Menu"]["title"] and then reads the entry for the current language.
		key = key.Replace("$", Application.loadedLevelName+".");
		Init();
		if (langJsonData== null) {
			Debug.LogError("No languagetext.json in Resources folder!");
			return string.Empty;
		}
		JsonData finalValue= langJsonData;
		string[] keyArray= key.Split('.');
		for (int i= 0; i< keyArray.Length; i++) {
			finalValue= finalValue[keyArray[i]];
			if (finalValue== null) {
				Debug.LogWarning(key+ " not found in languagetext.json");
				return string.Empty;
			}
		}
		
		if (finalValue== null) {
			Debug.LogWarning(key+ " not found in languagetext.json");
			return string.Empty;
		}
		
		// A missing translation falls back to the first language in
		// ProjectSettings.supportedLanguages.
		if (finalValue[currentLanguage]== null) {
			return finalValue[supportedLanguageArray[0]].ToString();	
		}
		
		return finalValue[currentLanguage].ToString();
		
	}
	
	//Return the font size by specified language
	public static float GetLocalizedSize(string key) {
		key = key.Replace("$", Application.loadedLevelName+".");
		Init();
		if (langJsonData == null) {
			Debug.LogError("No languagetext.json in Resources folder!");
			return 0f;
		}


		JsonData finalValue= langJsonData;
		string[] keyArray= key.Split('.');
		for (int i= 0; i< keyArray.Length; i++) {
			finalValue= finalValue[keyArray[i]];
			if (finalValue== null) {
				// -1 marks a missing key or size entry; 0 is returned only when no file is loaded.
				return -1f;
			}
		}

		
		if (finalValue[currentLanguage+ "_size"]== null) {
			return -1f;
		}
		return finalValue[currentLanguage+ "_size"].ToFloat();
	}
	
	//Return the font-style by specified language
	public static FontStyle GetLocalizedStyle(string key) {
		key = key.Replace("$", Application.loadedLevelName+".");
		Init();
		if (langJsonData == null) {
			Debug.LogError("No languagetext.json in Resources folder!");
			return FontStyle.Normal;
		}
		JsonData finalValue= langJsonData;
		string[] keyArray= key.Split('.');
		for (int i= 0; i< keyArray.Length; i++) {
			finalValue= finalValue[keyArray[i]];
			if (finalValue== null) {
				return FontStyle.Normal;
			}
		}
		
		if (finalValue[currentLanguage+ "_style"]== null) {
			return FontStyle.Normal;
		}
		FontStyle rst;
		try {
			// The value is read as a FontStyle name, and one that does not parse gives Normal.
			rst= finalValue[currentLanguage+ "_style"].ToEnum<FontStyle>();
		} catch {
			rst= FontStyle.Normal;
		}
		return rst;
	}

	//Get current language unit index
	public static int languageIndex {
		get {
			Init();
			for (int i= 0; i< supportedLanguageArray.Length; i++) {
				if (supportedLanguageArray[i]== _currentLanguage) {
					return i;
				}
			}
			return 0;
		}
	}

	//Update all locol object
	public static void UpdateLocalization() {
		
		// The currentLanguage setter leaves the UI as it is, so call this after changing the
		// language. FindObjectsOfType returns only active objects.
		Label[] labelArray= Object.FindObjectsOfType<Label>();
		
		foreach (Label v in labelArray) {
			v.UpdateLocalization();
		}
		
		ImageView[] imageViewArray= Object.FindObjectsOfType<ImageView>();
		
		foreach (ImageView v in imageViewArray) {
			v.UpdateLocalization();
		}
		
		Button[] buttonArray= Object.FindObjectsOfType<Button>();
		
		foreach (Button v in buttonArray) {
			v.UpdateLocalization();
		}
		
	}
	
	
}
