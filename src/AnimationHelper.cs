/*
 * Picks random loop counts for animations that pause after their last frame. Init must run first
 * to create the shared generator, and only the Talk type gets nonzero counts.
 */
using System;

public static class AnimationHelper
{
	private static System.Random random;
	public static void Init()
	{
		random = new System.Random();
	}

	public static int GetAnimationLoopCountInBreak(AnimationBreakAfterLastFrameType animationBreakAfterLastFrameType)
	{
		if (animationBreakAfterLastFrameType == AnimationBreakAfterLastFrameType.Talk)
		{
			// The upper bound of Next is exclusive, so this gives 5 to 11 loops.
			return random.Next(5, 12);
		}
		return 0;
	}
	
	public static int GetAnimationLoopCountBeforeBreakAfterLastFrame(AnimationBreakAfterLastFrameType animationBreakAfterLastFrameType)
	{
		if (animationBreakAfterLastFrameType == AnimationBreakAfterLastFrameType.Talk)
		{
			// Gives 25 to 69 loops, since 70 is excluded.
			return random.Next(25, 70);
		}
		return 0;
	}

	public enum AnimationBreakAfterLastFrameType
	{
		None = 0,
		Talk = 1,
	}

	public enum AnimalAnimationType
	{
		Idle = 0,
		Animation1 = 1,
		Animation2 = 2,
		Full = 3,
	}
}
