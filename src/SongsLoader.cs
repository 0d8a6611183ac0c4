/*
 * On Start, clones the first prefab in songManagers and parents it at this object's local origin,
 * logging an error when none is assigned.
 */
using UnityEngine;

public class SongsLoader : MonoBehaviour
{
	public GameObject[] songManagers;

	void Start()
	{
		if (songManagers.Length <= 0)
		{
			Debug.LogError("Need to assign song manager.");
		}

		GameObject manager = songManagers[0];

		if (manager == null)
		{
			Debug.LogError("Something bad happened");
		}

		var songManager = Instantiate(manager);
		songManager.transform.parent = this.transform;
		songManager.transform.localPosition = Vector3.zero;
	}
}
