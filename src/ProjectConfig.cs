/*
 * Build settings stored as the ProjectConfig resource: the channel the statistics report.
 */
using UnityEngine;

public class ProjectConfig : ScriptableObject
{
	public string channel;
}
