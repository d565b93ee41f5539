/*
 * Touches and the mouse seen as one list of pointers, refreshed once a frame by Updater. Touches
 * win when there are any. Otherwise a mouse button that is held or released this frame counts:
 * the left button as one pointer, the right button as a two finger tap (two pointers at the mouse).
 */
using System.Collections.Generic;
using UnityEngine;

public static class Pointer
{
	private static readonly List<Vector3> positions = new List<Vector3>();

	public static void Update()
	{
		positions.Clear();

		Touch[] touches = Input.touches;
		if (touches != null && touches.Length > 0)
		{
			for (int i = 0; i < touches.Length; i++)
			{
				positions.Add(new Vector3(touches[i].position.x, touches[i].position.y, 0f));
			}
		}
		else if (Input.GetMouseButton(1) || Input.GetMouseButtonUp(1))
		{
			positions.Add(Input.mousePosition);
			positions.Add(Input.mousePosition);
		}
		else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			positions.Add(Input.mousePosition);
		}
	}

	public static int Count()
	{
		return positions.Count;
	}

	public static Vector3 Position(int index)
	{
		return positions[index];
	}

	public static Vector3 AvgPosition()
	{
		Vector3 sum = Vector3.zero;
		for (int i = 0; i < positions.Count; i++)
		{
			sum += positions[i];
		}
		return positions.Count > 0 ? sum / positions.Count : sum;
	}
}
