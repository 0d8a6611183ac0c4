/*
 * Project-wide settings: the design height of a scene (as SWMain's default sceneHeight) and the
 * supported languages, whose first entry is the fallback.
 */
using UnityEngine;

public class ProjectSettings {
	public const float SceneHeight = 768f;
	public static string[] supportedLanguages = new string[] {"cn", "en"};
}
