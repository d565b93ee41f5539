/*
 * Represents an unordered pair of block types; the constructor stores the larger value first, so
 * Equals matches pairs built in either order.
 */
using UnityEngine;
using System;
using Kernys.Bson;

public class BlockTuple
{
	public World.BlockType first;
	public World.BlockType second;

	public BlockTuple(World.BlockType newFirst, World.BlockType newSecond)
	{
		// Example: inputs (3, 5) or (5, 3) both give first = 5, second = 3.
		if (newFirst > newSecond)
		{
			first = newFirst;
			second = newSecond;
		}
		else
		{
			first = newSecond;
			second = newFirst;
		}
	}

	public override bool Equals(System.Object obj)
	{
		if (obj == null)
		{
			return false;
		}

		BlockTuple myTuple = obj as BlockTuple;
		if ((System.Object)myTuple == null)
		{
			return false;
		}

		return (first == myTuple.first) && (second == myTuple.second);
	}

	public override int GetHashCode()
	{
		return ((int)first) << 8*2 + (int)second;
	}
}
