/*
 * Builds chat messages as BSON objects with ID "Chat", a channel id and text under short keys, and
 * reads them back or checks them.
 */
using Kernys.Bson;
using System;
using UnityEngine;

public  static  class ChatHelper
{
	private static readonly string channelIdKey = "cID";
	private static readonly string messageKey = "cM";

	public static BSONObject CreateChatMessage(long channelId, string message)
	{
		return new BSONObject
		{
			{"ID", "Chat"},
			{channelIdKey, channelId},
			{messageKey,  message},
		};
	}

	public static void ParseChannelAndMessageFromBSON(BSONObject bson, out long channelId, out string message)
	{
		channelId = bson[channelIdKey];
		message = bson[messageKey];
	}

	public static bool IsValidChatMessage(BSONObject bson)
	{
		if (!bson.ContainsKey(channelIdKey) ||
		    !bson.ContainsKey(messageKey))
		{
			return false;
		}

		// A message is valid only if both keys exist, the channel id is nonzero and the text is
		// non-empty.
		return (bson[channelIdKey].int64Value != 0) && !String.IsNullOrEmpty(bson[messageKey]);
	}
}
