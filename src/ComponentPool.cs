/*
 * Pools components of type T, built by the optional constructor delegate or else added to
 * attatchedObject. No disabler or activator is set here, so Get and Return run only the optional
 * recycler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComponentPool<T> : GenericPool<T>
	where T : Component
{
	protected GameObject attatchedObject;

	public ComponentPool(GameObject attatchedObject, int initialSize, Func<T> Constructor = null, Action<T> Recycler = null)
	{
		this.pool = new HashSet<T>();
		this.attatchedObject = attatchedObject;
		this.Constructor = Constructor;
		this.Recycler = Recycler;
		for (int i = 0; i < initialSize; i++)
		{
			this.pool.Add(this.MakeNew());
		}
	}

	protected ComponentPool()
	{
	}

	protected override T MakeNew()
	{
		T t;
		if (this.Constructor != null)
		{
			t = Constructor();
		}
		else
		{
			// Without a constructor, each new item is another T on the same GameObject, so
			// initialSize 3 adds three components to it.
			t = attatchedObject.AddComponent<T>();
		}
		return t;
	}
}
