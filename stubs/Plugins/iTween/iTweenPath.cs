// Stand-in for the iTween visual path editor component: a named list of nodes; GetPath finds a live path by name
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	public static Vector3[] GetPath(string pRequestedName)
	{
		foreach (iTweenPath tPath in FindObjectsOfType<iTweenPath>())
		{
			if (string.Equals(tPath.pathName, pRequestedName, System.StringComparison.OrdinalIgnoreCase))
				return tPath.nodes.ToArray();
		}
		Debug.Log("No path with that name (" + pRequestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
