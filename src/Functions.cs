/*
 * Small helpers shared by many scripts: hue/saturation/lightness shifts encoded as a sprite colour
 * for the HSV sprite shader, distances from the local player for sound volume, short time-left
 * texts and the offset that centres a sprite on its object.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Functions
{
	/// <summary>
	/// World distance at which the fake 3D sound has faded out completely.
	/// </summary>
	private const float fake3DMaxDistance = 5f;

	/// <summary>
	/// Height above the lava at which its sound has faded out completely.
	/// </summary>
	private const float fakeLava3DMaxDistance = 2.5f;

	/// <summary>
	/// The HSV sprite shader reads the shift from the sprite colour: each of hue, saturation and
	/// lightness is stored as value + 128 in one byte channel (so 0 shift is mid grey), alpha is 1.
	/// </summary>
	public static Color HSLToColor(int hue, int saturation, int lightness)
	{
		return new Color32(ShiftToByte(hue), ShiftToByte(saturation), ShiftToByte(lightness), 255);
	}

	private static byte ShiftToByte(int value)
	{
		return (byte)Mathf.Clamp(value + 128, 0, 255);
	}

	/// <summary>
	/// Seeds are drawn with the HSV material and their seed colour shift; anything else plainly.
	/// </summary>
	public static void SetImageHSL(PlayerData.InventoryItemType itemType, World.BlockType blockType, Image image)
	{
		if (itemType == PlayerData.InventoryItemType.Seed)
		{
			int hue = 0, saturation = 0, lightness = 0;
			ConfigData.GetSeedHSLViaRef(blockType, ref hue, ref saturation, ref lightness);
			image.material = ControllerHelper.uiSpriteStorage.spriteHSVMaterial;
			image.color = HSLToColor(hue, saturation, lightness);
		}
		else
		{
			image.material = null;
			image.color = Color.white;
		}
	}

	public static float GetDistanceFromLocalPlayer(Transform target)
	{
		return GetDistanceFromLocalPlayer(target.position);
	}

	/// <summary>
	/// 0 when there is no local player (the sound then plays at full volume).
	/// </summary>
	public static float GetDistanceFromLocalPlayer(Vector3 position)
	{
		if (ControllerHelper.worldController == null || ControllerHelper.worldController.player == null)
		{
			return 0f;
		}
		Vector3 playerPosition = ControllerHelper.worldController.player.GetPlayerCenterPoint();
		playerPosition.z = position.z;
		return Vector3.Distance(playerPosition, position);
	}

	public static float GetFake3DVolumeFactorByDistance(float distance)
	{
		return Mathf.Clamp01(1f - distance / fake3DMaxDistance);
	}

	public static float GetFakeLava3DVolumeFactorByDistance(float distance)
	{
		return Mathf.Clamp01(1f - distance / fakeLava3DMaxDistance);
	}

	/// <summary>
	/// The largest non-zero units first, at most unitCount of them, e.g. "2d 5h" or "4m 9s".
	/// A span that is over gives "0s".
	/// </summary>
	public static string GetStringFromTimeSpan(TimeSpan timeSpan, int unitCount)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}

		int[] values = { timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
		string[] units = { "d", "h", "m", "s" };
		StringBuilder text = new StringBuilder();
		int written = 0;
		for (int i = 0; i < values.Length && written < unitCount; i++)
		{
			if (written == 0 && values[i] == 0 && i < values.Length - 1)
			{
				continue;
			}
			if (written > 0)
			{
				text.Append(' ');
			}
			text.Append(values[i]).Append(units[i]);
			written++;
		}
		return text.ToString();
	}

	/// <summary>
	/// Local position that puts the sprite's rect centre, not its pivot, on the object.
	/// </summary>
	public static Vector3 CountSpriteUIOffset(Sprite sprite)
	{
		if (sprite == null)
		{
			return Vector3.zero;
		}
		Vector2 offset = (sprite.pivot - sprite.rect.size * 0.5f) / sprite.pixelsPerUnit;
		return new Vector3(offset.x, offset.y, 0f);
	}
}
