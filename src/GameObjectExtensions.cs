using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Destroys every child at the end of the frame, except children that carry a component of one
	/// of the kept types.
	/// </summary>
	public static void DeleteAllChildren(this GameObject go, params Type[] keep)
	{
		foreach (var child in Children(go, keep))
			UnityEngine.Object.Destroy(child);
	}

	public static void DeleteAllChildrenImmediate(this GameObject go)
	{
		foreach (var child in Children(go))
			UnityEngine.Object.DestroyImmediate(child);
	}

	private static List<GameObject> Children(GameObject go, params Type[] keep)
	{
		var children = new List<GameObject>();
		for (var i = 0; i < go.transform.childCount; i++)
		{
			var child = go.transform.GetChild(i).gameObject;
			if (Array.TrueForAll(keep, k => child.GetComponent(k) == null))
				children.Add(child);
		}
		return children;
	}
}
