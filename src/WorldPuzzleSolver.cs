/// <summary>
/// Decides whether breaking a block would ruin a completed fossil puzzle. Each fossil is a set of
/// block types with X and Y offsets from a common origin. From the broken piece and its position,
/// the solver works back to that origin and checks that every piece of the fossil sits at its
/// offset in the world. Only the first fossil that contains the broken block's type is examined.
/// </summary>
internal class WorldPuzzleSolver
{
	public enum FossilFlag
	{
		TRex,
		Alligator,
		Angel
	}

	public WorldPuzzleSolver()
	{
	}

	/// <summary>
	/// Returns true only if the fossil containing this block type is fully assembled around the
	/// given position. It returns false when the type belongs to no fossil, when the origin falls
	/// below 0, or when any piece is missing or out of bounds.
	/// </summary>
	public bool DoesBreakingDestroyPuzzle(World world, int positionX, int positionY, World.BlockType blockType)
	{
		bool result = false;
		for (int i = 0; i < this.allFossils.Length; i++)
		{
			// The "!result" condition ends this loop after a match, and it also stops inner loops
			// for later fossils from running at all.
			for (int j = 0; j < this.allFossils[i].pieces.Length && !result; j++)
			{
				if (blockType == this.allFossils[i].pieces[j])
				{
					result = true;
					// For example, Alligator part 3 at (10, 5) has offset (2, 0). That gives
					// origin (8, 5), and the check then covers (8, 5) through (11, 5) for parts 1
					// to 4.
					int originX = positionX - this.allFossils[i].xOffsets[j];
					int originY = positionY - this.allFossils[i].yOffsets[j];
					if (originX >= 0 && originY >= 0)
					{
						for (int k = 0; k < this.allFossils[i].pieces.Length; k++)
						{
							int x = originX + this.allFossils[i].xOffsets[k];
							int y = originY + this.allFossils[i].yOffsets[k];
							if (x >= world.worldSizeX || y >= world.worldSizeY)
							{
								break;
							}
							if (world.GetBlockType(x, y) != this.allFossils[i].pieces[k])
							{
								break;
							}
							// The last piece is reached only if every earlier piece matched.
							if (k == this.allFossils[i].pieces.Length - 1)
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Layouts: the TRex has parts 1–3 at y 2, x 0–2; parts 4–8 at y 1, x 0–4; and part 9 at (2,
	/// 0). The Alligator is one row of four. The Angel has parts 1–3 at y 1 and part 4 at (1, 0).
	/// </summary>
	private readonly WorldPuzzleSolver.CompletePuzzle[] allFossils = new WorldPuzzleSolver.CompletePuzzle[]
	{
		new WorldPuzzleSolver.CompletePuzzle(new World.BlockType[]
		{
			World.BlockType.FossilTRexPart1,
			World.BlockType.FossilTRexPart2,
			World.BlockType.FossilTRexPart3,
			World.BlockType.FossilTRexPart4,
			World.BlockType.FossilTRexPart5,
			World.BlockType.FossilTRexPart6,
			World.BlockType.FossilTRexPart7,
			World.BlockType.FossilTRexPart8,
			World.BlockType.FossilTRexPart9
		}, new int[]
		{
			0,
			1,
			2,
			0,
			1,
			2,
			3,
			4,
			2
		}, new int[]
		{
			2,
			2,
			2,
			1,
			1,
			1,
			1,
			1,
			0
		}),
		new WorldPuzzleSolver.CompletePuzzle(new World.BlockType[]
		{
			World.BlockType.FossilAlligatorPart1,
			World.BlockType.FossilAlligatorPart2,
			World.BlockType.FossilAlligatorPart3,
			World.BlockType.FossilAlligatorPart4
		}, new int[]
		{
			0,
			1,
			2,
			3
		}, new int[]
		{
			0,
			0,
			0,
			0
		}),
		new WorldPuzzleSolver.CompletePuzzle(new World.BlockType[]
		{
			World.BlockType.FossilAngelPart1,
			World.BlockType.FossilAngelPart2,
			World.BlockType.FossilAngelPart3,
			World.BlockType.FossilAngelPart4
		}, new int[]
		{
			0,
			1,
			2,
			1
		}, new int[]
		{
			1,
			1,
			1,
			0
		})
	};

	/// <summary>
	/// The pieces, xOffsets and yOffsets arrays are parallel and must have the same length.
	/// </summary>
	private struct CompletePuzzle
	{
		public CompletePuzzle(World.BlockType[] pieces, int[] xOffsets, int[] yOffsets)
		{
			this.pieces = pieces;
			this.xOffsets = xOffsets;
			this.yOffsets = yOffsets;
		}

		public World.BlockType[] pieces;

		public int[] xOffsets;

		public int[] yOffsets;
	}
}
