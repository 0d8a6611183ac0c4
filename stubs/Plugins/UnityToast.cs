// Stand-in for the Android toast plugin: MakeToast prints the toast (no device here) and records it for tests.
using System;
using System.Collections.Generic;

public static class UnityToast
{
	// Every toast shown, oldest first (tests read and clear it).
	public static readonly List<string> toasts = new List<string>();

	public static void MakeToast(string text)
	{
		Console.WriteLine("Toast: " + text);
		toasts.Add(text);
	}
}
