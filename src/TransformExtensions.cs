/*
 * transform.FindComponent<T>("path"): BaseMenuUI.FindComponent(par, path) called on the transform.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static T FindComponent<T>(this Transform par, string exactGameObjectName)
	{
		return BaseMenuUI.FindComponent<T>(par, exactGameObjectName);
	}
}
