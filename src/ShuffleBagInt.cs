/*
 * Integer version of the same shuffle bag. Add appends an item num times and restarts the round;
 * Next swaps a random entry from the unused front part to the cursor and moves the cursor down.
 */
using System;
using System.Collections.Generic;

public class ShuffleBagInt
{
    private List<int> data = new List<int>(100);
    private int cursor = -1;
    System.Random random = new System.Random();

    public ShuffleBagInt() { }

    public void Add(int item, int num)
    {
        while (num-- > 0)
        {
            data.Add(item);
        }
        cursor = data.Count - 1;
    }

    /// <summary>
    /// With entries a, b, c the round draws from indices 0–2, then from 0–1, then returns index 0
    /// and resets the cursor to 2. An empty bag returns 0.
    /// </summary>
    public int Next()
    {
        if (data.Count == 0) { return 0; }
        if (cursor < 1)
        {
            cursor = data.Count - 1;
            return data[0];
        }

        int x = random.Next(0, cursor + 1);
        int temp = data[x];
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
