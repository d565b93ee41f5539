/*
 * Keeps one text entry per map point in a static dictionary shared by every caller. Each
 * AddOrUpdateItem overload replaces whatever was stored for that point, and GetItem returns null
 * for a point that was never added. An entry holds either an end time or a fixed extra text. The
 * constructors set the unused one to string.Empty or default(DateTime), and WorldItemText checks
 * endTime to choose how to show the entry.
 */
using System;
using System.Collections.Generic;
using BasicTypes;

public class WorldItemTextContent
{
	public string normalText;
	public string additionalText;
	/// <summary>
	/// default(DateTime) means no countdown.
	/// </summary>
	public DateTime endTime;

    public WorldItemTextContent(string text)
    {
        normalText = text;
        additionalText = string.Empty;
        endTime = default(DateTime);
    }

    public WorldItemTextContent(string text, DateTime time)
    {
        normalText = text;
        additionalText = string.Empty;
        endTime = time;
    }

    public WorldItemTextContent(string text, string extraText)
	{
		normalText = text;
        additionalText = extraText;
        endTime = default(DateTime);
	}
}

public static class WorldItemTextStorage
{
	public static void AddOrUpdateItem(Vector2i pos, string text)
	{
		storage[pos] = new WorldItemTextContent(text);
	}

    public static void AddOrUpdateItem(Vector2i pos, string text, DateTime time)
    {
        storage[pos] = new WorldItemTextContent(text, time);
    }

    public static void AddOrUpdateItem(Vector2i pos, string text, string extraText)
	{
		storage[pos] = new WorldItemTextContent(text, extraText);
	}

    public static WorldItemTextContent GetItem(Vector2i pos)
    {
        if (!storage.ContainsKey(pos))
            return null;
        return storage[pos];
    }

	private static Dictionary<Vector2i, WorldItemTextContent> storage = new Dictionary<Vector2i, WorldItemTextContent>();
}
