/*
 * Pools MonoBehaviours on attatchedObject. When an item is returned, its pending Invoke calls and
 * coroutines are cancelled and it is disabled, and Get enables it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonoBehaviourPool<T> : ComponentPool<T>
	where T : MonoBehaviour
{
	public MonoBehaviourPool(GameObject attatchedObject, int initialSize, Func<T> Constructor = null, Action<T> Recycler = null)
	{
		this.pool = new HashSet<T>();
		this.attatchedObject = attatchedObject;
		this.Constructor = Constructor;
		this.Recycler = Recycler;
		this.Disabler = Disable;
		this.Activator = Activate;
		for (int i = 0; i < initialSize; i++)
		{
			T t = this.MakeNew();
			// MakeNew does not run the disabler, so each prefilled item is disabled here directly.
			t.enabled = false;
			this.pool.Add(t);
		}
	}

	private void Activate(T behaviour)
	{
		behaviour.enabled = true;
	}

	private void Disable(T behaviour)
	{
		behaviour.CancelInvoke();
		behaviour.StopAllCoroutines();
		behaviour.enabled = false;
	}
}
