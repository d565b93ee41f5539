/*
 * Hands out stored floats in random order, each stored entry once per round, then starts a new
 * round. Duplicates added by Add count as separate entries.
 */
using System;
using System.Collections.Generic;

public class ShuffleBagFloat
{
    System.Random random = new System.Random();

    private List<float> data = new List<float>(100);
    private int cursor = -1;

    public ShuffleBagFloat() { }

    public void Add(float item, int num)
    {
        while (num-- > 0)
        {
            data.Add(item);
        }
        cursor = data.Count - 1;
    }

    /// <summary>
    /// An empty bag returns 0. The last entry of a round is whatever remains at index 0, and
    /// returning it resets the cursor.
    /// </summary>
    public float Next()
    {
        if (data.Count == 0) { return 0; }
        if (cursor < 1)
        {
            cursor = data.Count - 1;
            return data[0];
        }

        int x = random.Next(0, cursor + 1);
        float temp = data[x];
        data[x] = data[cursor];
        data[cursor] = temp;

        cursor--;
        return temp;
    }

    public void Clear()
    {
        data.Clear();
    }
}
