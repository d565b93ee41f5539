using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This handles different AI algorithms
/// </summary>
public static class AIAlgorithms
{
    /// <summary>
    /// Returns a line from x0,y0 to x1,y1
    /// </summary>
    public static BasicTypes.Vector2i[] GetPointsOnLine(int x0, int y0, int x1, int y1)
    {
        // Direction of travel on the line (specified by origin and endpoint)
        int dx = x1 - x0;
        int dy = y1 - y0;

        float x = x0;
        float y = y0;

        // A results list that will later be converted to an array
        List<BasicTypes.Vector2i> ret = new List<BasicTypes.Vector2i>();

        int sum = System.Math.Abs(dx) + System.Math.Abs(dy);

        if (sum != 0)
        {
            float xIncrement = (float)dx / (float)sum;
            float yIncrement = (float)dy / (float)sum;

            if (!float.IsInfinity(xIncrement) && !float.IsNaN(xIncrement) && !float.IsInfinity(yIncrement) && !float.IsNaN(yIncrement))
            {
                // Add points to the results list (truncating to integer)
                for (int i = 0; i < sum; i++)
                {
                    x += xIncrement;
                    y += yIncrement;

                    ret.Add(new BasicTypes.Vector2i((int)x, (int)y));
                }
            }
            else
            {
                Debug.LogError("Invalid values in GetPointsOnLine: xIncrement: " + xIncrement + " yIncrement: " + yIncrement);
            }
        }

        return ret.ToArray();
    }

    /// <summary>
    /// Add the points an ai enemy can move to along a horizontal path, stopping at the first invalid point
    /// 
    /// Only supports horizontal lines
    /// </summary>
    public static void AddValidGuardPointsOnHorizontalPath(World world, int startX, int endX, int y, AIBase aiBase, ref List<BasicTypes.Vector2i> validMovement)
    {
        BasicTypes.Vector2i[] pointsOnLineA = GetPointsOnLine(startX, y, endX, y);
        BasicTypes.Vector2i[] pointsOnLineB = GetPointsOnLine(startX, y-1, endX, y-1);

        for (int i = 0; i < pointsOnLineA.Length; i++)
        {
            // Make sure we don't move outside world
            bool isAInvalidValue = pointsOnLineA[i].x < 0 || pointsOnLineA[i].x >= world.worldSizeX;
            bool isBInvalidValue = isAInvalidValue;

            // Disallow moving into a block that has collider
            if (!isAInvalidValue)
            {
                World.BlockType blockType = world.GetBlockType(pointsOnLineA[i]);
                if (ConfigData.DoesBlockHaveCollider(blockType))
                {
                    isBInvalidValue = true;
                }
                else
                {
                    blockType = world.GetBlockType(pointsOnLineB[i]);
                    isBInvalidValue = isAInvalidValue || !aiBase.UnderstandsBlock(blockType);
                }
            }

            if (!isBInvalidValue)
            {
                validMovement.Add(pointsOnLineA[i]);
            }
            else
            {
                break;
            }
        }
    }
}
