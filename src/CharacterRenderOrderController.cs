/*
 * Gives every player character its own render order level, so overlapping players never mix their
 * body parts: remote players get levels 0, 1, 2... in the order they joined and the local player is
 * always drawn on top. Players register while they start (Player.MyStart); the levels are handed
 * out in LateUpdate, after that start has finished, and again whenever a player joins or leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterRenderOrderController : MonoBehaviour
{
	private readonly List<Player> otherPlayers = new List<Player>();
	private Player localPlayer;
	private bool isOrderDirty;

	public void AddPlayer(GameObject playerGameObject, bool isLocalPlayer)
	{
		Player player = playerGameObject.GetComponent<Player>();
		if (isLocalPlayer)
		{
			localPlayer = player;
		}
		else if (!otherPlayers.Contains(player))
		{
			otherPlayers.Add(player);
		}
		isOrderDirty = true;
	}

	private void LateUpdate()
	{
		if (otherPlayers.RemoveAll(player => player == null) > 0)
		{
			isOrderDirty = true;
		}
		if (!isOrderDirty)
		{
			return;
		}
		isOrderDirty = false;

		for (int i = 0; i < otherPlayers.Count; i++)
		{
			otherPlayers[i].SetPlayerRenderOrder(i);
		}
		if (localPlayer != null)
		{
			localPlayer.SetPlayerRenderOrder(otherPlayers.Count);
		}
	}
}
