/*
 * Keeps idle objects in a HashSet. Each object is built by instantiating an original or calling a
 * constructor delegate, then passed through the disabler. Get takes any idle object, or builds one
 * when the set is empty, and runs the activator. Return runs the recycler and the disabler before
 * storing the object again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GenericPool<T> : UnityEngine.Object, IPool<T>
	where T : UnityEngine.Object
{
	/// <summary>
	/// Because this is a set, an object returned twice is stored only once.
	/// </summary>
	protected HashSet<T> pool;
	protected T original;
	protected Func<T> Constructor;
	protected Action<T> Recycler;
	protected Action<T> Disabler;
	protected Action<T> Activator;

	public GenericPool(T original, int initialSize, Action<T> Recycler, Action<T> Disabler, Action<T> Activator)
	{
		this.pool = new HashSet<T>();
		this.original = original;
		this.Recycler = Recycler;
		this.Disabler = Disabler;
		this.Activator = Activator;
		for (int i = 0; i < initialSize; i++)
		{
			this.pool.Add(this.MakeNew());
		}
	}

	public GenericPool(Func<T> Constructor, int initialSize, Action<T> Recycler, Action<T> Disabler, Action<T> Activator)
	{
		this.pool = new HashSet<T>();
		this.Constructor = Constructor;
		this.Recycler = Recycler;
		this.Disabler = Disabler;
		this.Activator = Activator;
		for (int i = 0; i < initialSize; i++)
		{
			this.pool.Add(this.MakeNew());
		}
	}

	protected GenericPool()
	{
	}

	public int Count
	{
		get
		{
			return pool.Count;
		}
	}

	/// <summary>
	/// original takes priority over Constructor when both are set. With neither set the result is
	/// null, so Get on an empty pool returns null.
	/// </summary>
	protected virtual T MakeNew()
	{
		T o;
		if (this.original != null)
		{
			o = Instantiate(original);
			Disabler(o);
		}
		else if (this.Constructor != null)
		{
			o = Constructor();
			Disabler(o);
		}
		else
		{
			o = null;
		}

		return o;
	}

	T IPool<T>.Get()
	{
		T o;
		// HashSet has no order, so which idle object is handed out is unspecified.
		if (Count == 0)
		{
			o = MakeNew();
		}
		else
		{
			o = this.pool.First();
			// Slow, but there's no RemoveFirst method
			this.pool.Remove(o);
		}
		if (Activator != null)
		{
			Activator(o);
		}
		return o;
	}

	void IPool<T>.Return(T objectToPool)
	{
		this.Recycler?.Invoke(objectToPool);
		this.Disabler?.Invoke(objectToPool);
		this.pool.Add(objectToPool);
	}

	void IPool<T>.CopyTo(T[] array)
	{
		this.pool.CopyTo(array);
	}
}
