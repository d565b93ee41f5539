/*
 * Runs the startup setup when its scene object wakes. It caps the frame rate and loads display and
 * quality settings from PlayerPrefs once per process. It then makes sure the audio manager,
 * network client and user ident objects exist before calling ControllerHelper.Init and applying
 * the saved mute setting. An extra Updater removes itself at the end of Awake. Each frame, Update
 * forwards to Pointer.Update.
 */
using UnityEngine;

public class Updater : MonoBehaviour
{
	
	public GameObject audioManagerPrefab;
	public GameObject networkClientPrefab;
	public GameObject userIdentPrefab;
	
	void Awake()
	{
		Application.targetFrameRate = 30;

		if (LevelEditor.useLevelEditor)
		{
			LevelEditor.useLevelEditor = false;
		}
		
		// The static flag makes the settings load only on the first Awake. Later scenes keep
		// values already in ConfigData.
		if (!ConfigData.isOptimizationValuesLoadedFromSave)
		{
			int defaultQuality;
			
			// SystemInfo.systemMemorySize is in megabytes. Devices with over 512 MB default each
			// effect to on (1), others to off (0). A saved value still takes precedence.
			if (SystemInfo.systemMemorySize > 512)
			{
				defaultQuality = 1;
			}
			else
			{
				defaultQuality = 0;
			}
			
			ConfigData.useShadows = PlayerPrefs.GetInt(ConfigData.useShadowsSaveKey, defaultQuality) == 1 ? true : false;
			ConfigData.useBackground = PlayerPrefs.GetInt(ConfigData.useBackgroundSaveKey, defaultQuality) == 1 ? true : false;
			ConfigData.useCollectableAnimation = PlayerPrefs.GetInt(ConfigData.useCollectableAnimationSaveKey, defaultQuality) == 1 ? true : false;
			ConfigData.useDebrisParticles = PlayerPrefs.GetInt(ConfigData.useDebrisParticlesSaveKey, defaultQuality) == 1 ? true : false;

			int h = Screen.height;
			// -1 marks "never saved". VerifySlotSizeSetting gets the screen height so it can check
			// or choose the slot size.
			ConfigData.slotSizeSetting = BaseMenuUI.VerifySlotSizeSetting(PlayerPrefs.GetInt(ConfigData.slotSizeSettingSaveKey, -1), h);
			ConfigData.chatDrawerPosition = PlayerPrefs.GetInt(ConfigData.chatPosSettingSaveKey, -1);
			ConfigData.inventoryDrawerPosition = PlayerPrefs.GetInt(ConfigData.inventoryPosSettingSaveKey, -1);
			ConfigData.isOptimizationValuesLoadedFromSave = true;
		}
		
		if(GameObject.FindGameObjectWithTag("AudioManager") == null)
		{
			Instantiate(audioManagerPrefab);
		}
		
		if (ControllerHelper.networkClient != null && ControllerHelper.networkClient.gameObject != null)
		{
			// Only the title scene's updater discards the existing network client. That gives a
			// fresh client on return to the title screen.
			if(gameObject.name.Equals("TitleUpdater"))
			{
				// DestroyImmediate removes the object before the tag search below. Destroy would
				// wait until the end of the frame, so the search would still find the old client
				// and skip creating a new one.
				DestroyImmediate(ControllerHelper.networkClient.gameObject);
			}
		}
		
		if(GameObject.FindGameObjectWithTag("NetworkClient") == null)
		{
			Instantiate(networkClientPrefab);
		}
		
		if(GameObject.FindGameObjectWithTag("UserIdent") == null)
		{
			Instantiate(userIdentPrefab);
		}

		// Called after the three prefabs exist, so ControllerHelper.Init can find them. The
		// audioManager used next comes from ControllerHelper.
		ControllerHelper.Init();
		
		ConfigData.muteAudio = PlayerPrefs.GetInt(ConfigData.muteAudioSaveKey, 0) == 1 ? true : false;
		
		if (ConfigData.muteAudio == true)
		{
			ControllerHelper.audioManager.MuteAudio();
		}
		else
		{
			ControllerHelper.audioManager.UnmuteAudio();
		}

		// This check runs after the whole setup, so a duplicate Updater repeats the steps above
		// before destroying itself.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Updater");
		if (gos != null && gos.Length > 1)
		{
			Destroy(gameObject);
			return;
		}
	}
	
	void Update()
	{
		Pointer.Update();
	}
}
