/*
 * Pools copies of one GameObject. Idle copies are deactivated and hidden from the hierarchy
 * window, and Get makes them visible and active again. An optional recycler runs when a copy is
 * returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameObjectPool : GenericPool<GameObject>
{
	public GameObjectPool(GameObject original, int initialSize, Action<GameObject> Recycler = null)
	{
		this.pool = new HashSet<GameObject>();
		this.original = original;
		this.Recycler = Recycler;
		this.Disabler = Disable;
		this.Activator = Activate;
		for (int i = 0; i < initialSize; i++)
		{
			this.pool.Add(this.MakeNew());
		}
	}

	private void Disable(GameObject go)
	{
		go.SetActive(false);
		go.hideFlags = HideFlags.HideInHierarchy;
	}

	private void Activate(GameObject go)
	{
		go.hideFlags = HideFlags.None;
		go.SetActive(true);
	}
}
