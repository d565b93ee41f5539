/*
 * A level-editor button bar: it collects its child objects at start and offers UI handlers that
 * save, load, upload or download the world, clear default terrain, zoom the camera, drop gems, and
 * toggle the display of blocks, backgrounds, water and the player. The layer toggles find their
 * Toggle by child name among the collected objects, so those names must match. Upload and download
 * both first resolve the world's server id with a web request. Upload then stores the compressed
 * world data in Redis, while download reloads the World scene with that id. Pressing left Control
 * each frame selects the fist tool on the belt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BasicTypes;
using static World;
using UnityEngine.Networking;
using System;

public class LevelEditorButtonsUI : MonoBehaviour
{
	/// <summary>
	/// Snapshot of the direct children taken in Start; children added later are not included.
	/// </summary>
	private GameObject[] levelEditorButtons;
	private bool areLevelEditorButtonsVisible = true;

	void Start()
	{
		levelEditorButtons = new GameObject[transform.childCount];
		for (int i = 0; i < transform.childCount; ++i)
		{
			levelEditorButtons[i] = transform.GetChild(i).gameObject;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			// The BeltControl is searched for under rootUI on each press rather than cached.
			ControllerHelper.rootUI.gameObject.GetComponentInChildren<BeltControl>().ToolSlotButtonPressed(BeltControl.BeltToolSelection.Fist);
		}
	}

	private void HideAllLevelEditorButtons()
	{
		for (int i = 0; i < levelEditorButtons.Length; ++i)
		{
			levelEditorButtons[i].SetActive(false);
		}
		areLevelEditorButtonsVisible = false;
	}

	private void ShowAllLevelEditorButtons()
	{
		for (int i = 0; i < levelEditorButtons.Length; ++i)
		{
			levelEditorButtons[i].SetActive(true);
		}
		// Moving to the last sibling draws the bar above the other UI under the same parent.
		transform.SetAsLastSibling();
		areLevelEditorButtonsVisible = true;
	}

	// Called by UI
	public void SaveWorldLevelEditorButton()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		// Clear animation data for checkpoints
		for (int xPos = 0; xPos < ControllerHelper.worldController.world.worldSizeX; ++xPos)
		{
			for (int yPos = 0; yPos < ControllerHelper.worldController.world.worldSizeY; ++yPos)
			{
				if (ConfigData.IsBlockCheckPoint(ControllerHelper.worldController.world.GetBlockType(xPos, yPos)))
				{
					// Checkpoint animations are switched off in both the item data and the sprite
					// before saving, so the saved world stores them as off.
					ControllerHelper.worldController.world.GetWorldItemData(new Vector2i(xPos, yPos)).isAnimationOn = false;
					ControllerHelper.worldController.DeactivateSpriteAnimation(new Vector2i(xPos, yPos));
				}
			}
		}

		// The spawn point is reset to the start position so the saved world begins there.
		ControllerHelper.worldController.world.playerSpawnPoint = ControllerHelper.worldController.world.playerStartPosition;
		ControllerHelper.worldController.SaveWorld();
	}

	// Called by UI
	public void LoadWorldLevelEditorButton()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		if (!System.IO.File.Exists(Application.persistentDataPath + "/save.xml"))
		{
			Debug.Log("File not found");
			return;
		}
		// The save flag with an empty loadFromBson is how the local save is loaded, unlike
		// DownloadFile, which puts a server id there.
		ConfigData.loadSceneFromSaveNotNetworkGame = true;
		ConfigData.loadFromBson = string.Empty;
		SceneLoader.AllowZestKitAnimationsClear();
		SceneManager.LoadScene("World");
	}

	// Called by UI
	public void ChangeBackgroundLevelEditorButton()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.worldController.ChangeBackgroundFromDebugUI();
	}

	// Called by UI
	public void DestroyDefaultBlocksButton()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		// One Vector2i is reused and mutated for every tile instead of creating one per tile.
		Vector2i mapPoint = Vector2i.GetZero();
		for (int xPos = 0; xPos < ControllerHelper.worldController.world.worldSizeX; ++xPos)
		{
			for (int yPos = 0; yPos < ControllerHelper.worldController.world.worldSizeY; ++yPos)
			{
				mapPoint.x = xPos;
				mapPoint.y = yPos;
				if (ControllerHelper.worldController.world.GetBlockType(mapPoint) == BlockType.SoilBlock
					|| ControllerHelper.worldController.world.GetBlockType(mapPoint) == BlockType.Granite
					|| ControllerHelper.worldController.world.GetBlockType(mapPoint) == BlockType.Obsidian
					|| ControllerHelper.worldController.world.GetBlockType(mapPoint) == BlockType.Marble
					|| ControllerHelper.worldController.world.GetBlockType(mapPoint) == BlockType.Lava)
				{
					// Soil, granite, obsidian, marble and lava are mined away on the same tile
					// where a cave wall background is also removed.
					ControllerHelper.worldController.MineBlockWithTool(0.0f, true, mapPoint, BlockType.None, true);
				}

				if (ControllerHelper.worldController.world.GetBlockBackgroundType(mapPoint) == BlockType.CaveWall)
				{
					ControllerHelper.worldController.MineBlockBackgroundWithTool(0.0f, true, mapPoint, BlockType.None, true);
				}
			}
		}
	}

	// Called by UI
	public void ZoomInLevelEditorButton()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.jalvovikCamera.ZoomIn();
	}

	// Called by UI
	public void ZoomOutLevelEditorButton()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		ControllerHelper.jalvovikCamera.ZoomOut();
	}

	// Called by UI
	public void BlockBackgroundLevelEditorToggle()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		// Uses the first collected child named "BlockBackgroundToggle"; if there is none, nothing
		// happens. The other toggle handlers follow the same pattern.
		for (int i = 0; i < levelEditorButtons.Length; ++i)
		{
			if (levelEditorButtons[i].name == "BlockBackgroundToggle")
			{
				if (levelEditorButtons[i].GetComponent<Toggle>().isOn)
					ControllerHelper.worldController.ShowBlockBackgrounds();
				else
					ControllerHelper.worldController.HideBlockBackgrounds();
				break;
			}
		}
	}

	// Called by UI
	public void BlockLevelEditorToggle()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		for (int i = 0; i < levelEditorButtons.Length; ++i)
		{
			if (levelEditorButtons[i].name == "BlockToggle")
			{
				if (levelEditorButtons[i].GetComponent<Toggle>().isOn)
					ControllerHelper.worldController.ShowBlocks();
				else
					ControllerHelper.worldController.HideBlocks();
				break;
			}
		}
	}

	// Called by UI
	public void BlockWaterLevelEditorToggle()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		for (int i = 0; i < levelEditorButtons.Length; ++i)
		{
			if (levelEditorButtons[i].name == "BlockWaterToggle")
			{
				if (levelEditorButtons[i].GetComponent<Toggle>().isOn)
					ControllerHelper.worldController.ShowBlockWaters();
				else
					ControllerHelper.worldController.HideBlockWaters();
				break;
			}
		}
	}

	// Called by UI
	public void PlayerLevelEditorToggle()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		for (int i = 0; i < levelEditorButtons.Length; ++i)
		{
			if (levelEditorButtons[i].name == "PlayerToggle")
			{
				if (levelEditorButtons[i].GetComponent<Toggle>().isOn)
				{
					ControllerHelper.jalvovikCamera.ActivatePlayerInLevelEditor();
					LevelEditor.playerIsSelectedWhenUsingLevelEditor = true;
				}
				else
				{
					ControllerHelper.jalvovikCamera.DeactivatePlayerInLevelEditor();
					LevelEditor.playerIsSelectedWhenUsingLevelEditor = false;
				}
				break;
			}
		}
	}

	// Called by UI
	public void DropGem(int gemTypeInt)
	{
		ControllerHelper.audioManager.PlayButtonClick();
		// One gem of the given type, unchecked cast from the int, is placed on the tile the player
		// faces, added to the world's collectables list and then drawn.
		Vector2i spawnPoint = ControllerHelper.worldController.player.GetNextUNSAFEPlayerPositionBasedOnLookDirection();
		CollectableData c = new CollectableData(ControllerHelper.worldController.world.GetNewWorldItemId(), 1, spawnPoint.x, spawnPoint.y, (GemType)gemTypeInt);
		ControllerHelper.worldController.world.collectables.Add(c);
		ControllerHelper.worldController.DoCollectableBlock(c);
	}

	private void SaveWorldToRedis(string worldID, byte[] data)
	{
		// The key is the server id plus "_worldData". Dispose runs in finally even if Set throws,
		// and the log line is reached only when Set succeeds.
		Redis redis = new Redis("127.0.0.1");
		try
		{
			redis.Set(worldID + "_worldData", data);
		}
		finally
		{
			redis.Dispose();
		}
		Debug.Log("Updated to server.");
	}

	public void UploadFile()
	{
		StartCoroutine(GetWorldId(ControllerHelper.worldController.world.worldName, true));
	}

	IEnumerator GetWorldId(string name, bool upload)
	{
		// The world name is placed as the worldName value of a JSON body built by string
		// concatenation.
		string msg = "{\"worldName\":\"" + name + "\"}";
		Debug.Log(msg);
		UnityWebRequest wr = UnityWebRequest.Put("https://worlds-api.example/prod/TinyWorlds_GetWorldId", msg);
		wr.SetRequestHeader("Content-Type", "application/json");
		yield return wr.Send();
		if (wr.isError)
		{
			Debug.Log("World id: " + wr.error);
			wr.Dispose();
		}
		else
		{
			string resp = wr.downloadHandler.text;
			wr.Dispose();
			// Only responses of 5 to 10 characters are taken as an id. The first and last
			// characters are stripped: a 7-character quoted reply such as "12345" gives 12345.
			if (resp.Length > 10 || resp.Length < 5)
			{
				Debug.Log("Cannot find world name: " + name);
			}
			else
			{
				string serverId = resp.Substring(1, resp.Length - 2);
				if (upload)
				{ 
					SaveWorldToRedis(serverId, XMLToBSON.CompressBSON(ControllerHelper.worldController.world.GetEverythingAsBSON()));
				}
				else
				{
					ConfigData.loadSceneFromSaveNotNetworkGame = true;
					ConfigData.loadFromBson = serverId;
					SceneLoader.AllowZestKitAnimationsClear();
					SceneManager.LoadScene("World");
				}
			}
		}
	}

	public void DownloadFile()
	{
		StartCoroutine(GetWorldId(ControllerHelper.worldController.world.worldName, false));
	}
}
