/*
 * The app's version as the build sets it.
 */
using UnityEngine;

public class AppInfo {
	public static string GetVersion() {
		return Application.version;
	}
}
