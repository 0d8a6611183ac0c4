/*
 * Records app events through MiStatInterfaceBridge, which must be initialised first: a launch counts
 * under Launch_Count keyed by the app's version.
 */
using UnityEngine;

public class StatisticManager {
	public static void LaunchStatistic() {
		MiStatInterfaceBridge.RecordCountEvent("Launch_Count", AppInfo.GetVersion());
	}
}
