/*
 * Describes a time-limited offer (its type, status, reminder time and end time) and maps it to and
 * from BSON under fixed string keys, alongside a sprite loader for the offer's artwork. The static
 * constructor fills enumToSerialization before any instance exists, and every BSON read or write
 * goes through GetKey to turn a LimitedOfferDataKeys value into its stored name.
 * LimitedOfferResourceLoader keeps one shared path-to-sprite cache, so each Resources path is
 * loaded at most once.
 */
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

public class LimitedOffer
{
    public LimitedOfferType type;

    public LimitedOfferStatus status;

    public System.DateTime reminderTime;

    public System.DateTime endTime;

    private static readonly Dictionary<byte, string> enumToSerialization;

    /// <summary>
    /// Unknown and DateTime.MinValue are the defaults that any key missing from a BSON document
    /// leaves in place.
    /// </summary>
    public LimitedOffer()
    {
        type = LimitedOfferType.Unknown;
        status = LimitedOfferStatus.Unknown;
        reminderTime = System.DateTime.MinValue;
        endTime = System.DateTime.MinValue;
    }

    public LimitedOffer(LimitedOfferType t, LimitedOfferStatus s, System.DateTime reminderTime, System.DateTime endTime) : this()
    {
        type = t;
        status = s;
        this.reminderTime = reminderTime;
        this.endTime = endTime;
    }

    /// <summary>
    /// Chains to the default constructor first, so a document with only some of the four keys still
    /// yields a fully initialized offer.
    /// </summary>
    public LimitedOffer(BSONObject bson) : this()
    {
        if (bson.ContainsKey(GetKey(LimitedOfferDataKeys.LimitedOfferTypeKey)))
        {
            // Casting an int to an enum does not check that the value is defined, so an
            // unrecognized stored number becomes an unnamed LimitedOfferType value rather than
            // Unknown.
            type = (LimitedOfferType)bson[GetKey(LimitedOfferDataKeys.LimitedOfferTypeKey)].int32Value;
        }

        if (bson.ContainsKey(GetKey(LimitedOfferDataKeys.LimitedOfferStatusKey)))
        {
            status = (LimitedOfferStatus)bson[GetKey(LimitedOfferDataKeys.LimitedOfferStatusKey)].int32Value;
        }

        if (bson.ContainsKey(GetKey(LimitedOfferDataKeys.ReminderTimeKey)))
        {
            reminderTime = bson[GetKey(LimitedOfferDataKeys.ReminderTimeKey)].dateTimeValue;
        }

        if (bson.ContainsKey(GetKey(LimitedOfferDataKeys.EndTimeKey)))
        {
            endTime = bson[GetKey(LimitedOfferDataKeys.EndTimeKey)].dateTimeValue;
        }
    }

    /// <summary>
    /// Uses the dictionary indexer, so a key enum member with no entry in enumToSerialization
    /// throws KeyNotFoundException instead of returning null.
    /// </summary>
    private static string GetKey(LimitedOfferDataKeys key)
    {
        return enumToSerialization[(byte)key];
    }

    public BSONObject GetAsBSON()
    {
        // Enums are written as plain ints, matching the int32Value reads in the BSON constructor;
        // all four keys are always written.
        BSONObject bson = new BSONObject
        {
            [GetKey(LimitedOfferDataKeys.LimitedOfferTypeKey)] = (int)type,

            [GetKey(LimitedOfferDataKeys.LimitedOfferStatusKey)] = (int)status,

            [GetKey(LimitedOfferDataKeys.ReminderTimeKey)] = reminderTime,

            [GetKey(LimitedOfferDataKeys.EndTimeKey)] = endTime
        };
        return bson;
    }

    /// <summary>
    /// Should not be changed, these string values are used for serialization.
    /// </summary>
    static LimitedOffer()
    {
        // Each LimitedOfferDataKeys member passed to GetKey needs an entry here, keyed by its
        // value cast to byte.
        enumToSerialization = new Dictionary<byte, string>
        {
            { (byte)LimitedOfferDataKeys.LimitedOfferTypeKey, "LimitedOfferTypeKey" },
            { (byte)LimitedOfferDataKeys.LimitedOfferStatusKey, "LimitedOfferStatusKey" },
            { (byte)LimitedOfferDataKeys.ReminderTimeKey, "ReminderTimeKey" },
            { (byte)LimitedOfferDataKeys.EndTimeKey, "EndTimeKey" }
        };
    }
}

public static class LimitedOfferResourceLoader
{
    /// <summary>
    /// Created lazily by whichever loader runs first; entries are never removed.
    /// </summary>
    private static Dictionary<string, Sprite> loadedSprites = null;

    private static Sprite LoadSprite(string path)
    {
        if (loadedSprites == null)
        {
            loadedSprites = new Dictionary<string, Sprite>();
        }

        Sprite sprite = null;

        // Null or empty paths return null without touching the cache.
        if (!string.IsNullOrEmpty(path))
        {
            if (!loadedSprites.ContainsKey(path))
            {
                sprite = Resources.Load<Sprite>(path);
                // The result is stored even when Resources.Load finds nothing, so a missing asset
                // is cached as null and not looked up again.
                loadedSprites[path] = sprite;
            }
            else
            {
                sprite = loadedSprites[path];
            }
        }

        return sprite;
    }

    private static Sprite[] LoadSprites(string[] paths)
    {
        if (loadedSprites == null)
        {
            loadedSprites = new Dictionary<string, Sprite>();
        }

        Sprite[] sprites = null;

        // A null paths array returns null; otherwise the result has one slot per path, in the same
        // order.
        if (paths != null)
        {
            sprites = new Sprite[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                if (!loadedSprites.ContainsKey(paths[i]))
                {
                    sprites[i] = Resources.Load<Sprite>(paths[i]);
                    loadedSprites[paths[i]] = sprites[i];
                }
                else
                {
                    sprites[i] = loadedSprites[paths[i]];
                }
            }
        }

        return sprites;
    }

    public static Sprite LoadTitleTextGraphic(LimitedOfferType type)
    {
        // Only StarterPack has artwork; every other type falls through to null.
        switch (type)
        {
            case LimitedOfferType.StarterPack:
                return LoadSprite("Textures/LimitedOffer/StarterPack/starterpack_text");
        }
        return null;
    }

    public static Sprite[] LoadShopFrames(LimitedOfferType type)
    {
        Sprite[] sprites = null;
        switch (type)
        {
            case LimitedOfferType.StarterPack:
                // Four frames, returned in frame order 1 to 4.
                sprites = LoadSprites(new string[] {
                    "Textures/LimitedOffer/StarterPack/shopImage_StarterPack_frame1",
                    "Textures/LimitedOffer/StarterPack/shopImage_StarterPack_frame2",
                    "Textures/LimitedOffer/StarterPack/shopImage_StarterPack_frame3",
                    "Textures/LimitedOffer/StarterPack/shopImage_StarterPack_frame4"});
                break;
        }
        return sprites;
    }

    public static Sprite LoadPackInfoGraphic(LimitedOfferType type)
    {
        switch (type)
        {
            case LimitedOfferType.StarterPack:
                return LoadSprite("Textures/LimitedOffer/StarterPack/shopImage_StarterPack_packinfo");
        }
        return null;
    }

    public static Sprite LoadReminderPopupMainGraphic(LimitedOfferType type)
    {
        switch (type)
        {
            case LimitedOfferType.StarterPack:
                return LoadSprite("Textures/LimitedOffer/StarterPack/starterpack_character");
        }
        return null;
    }
}
