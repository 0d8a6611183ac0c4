/*
 * Holds the device's unique identifier with every hyphen removed, read once.
 */
using System;
using UnityEngine;

public class ProjectInfo {
	public static string DeviceUUID = SystemInfo.deviceUniqueIdentifier.Replace("-", String.Empty);
}
