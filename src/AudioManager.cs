/*
 * Plays the game's music, ambient loop, event music and sound effects through the AudioSources of
 * the object tagged "AudioManager" (the title scene's Updater instantiates it and it lives through
 * scene loads). Music is chosen by index from the track list below; index 0 is "no music". Muting
 * (ConfigData.muteAudio, saved by the settings screen) silences every source but keeps what is
 * playing, so unmuting continues it. Effects are scaled by ConfigData.sfxVolume and fade out with
 * the distance from the local player.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public enum SoundType
	{
		None,
		NONE = None,

		// player
		Jump,
		PlayerJump,
		PlayerLanding,
		PlayerStep,
		PlayerBounce,
		PlayerBounceWithJump,
		PlayerHit,
		PlayerShoot,
		PlayerDying,
		TakeHit,
		GotHitFromBlock,
		GotHitFromOtherPlayer,
		GotHitFromAIEnemy,
		ThrowBlock,
		ChangeWearable,
		EnterWater,
		ExitWater,
		GoInTo,
		GoOutFrom,
		GoInPortal,
		GoOutPortal,
		LevelUpPlayer,

		// blocks and items
		BlockTakeHit,
		BlockTakeHitExtraAudio,
		BreakBlock,
		CreateBlock,
		ActivateBlock,
		DeactivateBlock,
		ChangeBackground,
		OpenWrenchMenu,
		TrapDoAction,
		LotteryChange,
		LotteryResult,
		CollectGem,
		CollectItem,
		MoveItemToContainer,
		TakeItemFromContainer,
		LockCompress,
		FireworksLaunch,
		FireworksExplosion,
		FireworksCrackle,
		StarHit,

		// other players
		OtherPlayerEnterWorld,
		OtherPlayerExitWorld,
		OtherPlayerDying,
		FriendRequestSent,

		// trade
		TradeAccept,
		TradeAddItemToSlot,
		TradeTakeItemFromSlot,
		TradeWarning,

		// shop, prizes and notifications
		PurchaseSuccess,
		PurchaseFail,
		ShopFlipCard,
		ShopFlipCard_Rare,
		ShopFlipCard_UltraRare,
		PrizeAcquired,
		ClaimPrizeShow,
		ClaimMainPrize,
		AchievementNotify,

		// AI enemies
		AIEnemyPreCharge,
		AIEnemyShoot,
		AIEnemyDying,
		AIEnemyGemBurst,

		// mini-games and events
		PuzzleDrag,
		PuzzleSolved,
		PuzzleFail,
		BattleKill,
		HalloweenTowerStart,
		HalloweenTowerCounter,
		NetherStart,
		NetherWorldNotification,
		XmasSnowflakeDying,

		END_OF_THE_ENUM
	}

	/// <summary>
	/// Names of the music tracks, indexed by a world's musicIndex. Index 0 means no music.
	/// </summary>
	public static readonly string[] musicNames = {
		"No music",
		"Main Theme",
		"Happy Fields",
		"Cave Echoes",
		"Sunny Beach",
		"Night Sky",
		"Deep Space",
		"Desert Wind",
		"Ice Palace",
		"Candy Land",
		"Castle Halls",
		"Spooky Woods",
		"Winter Bells",
		"Battle Drums",
		"Race Against Time",
		"Nether Depths",
		"Halloween Tower",
		"Dig Site",
		"Easy Going",
		"Chill Out"
	};

	public const int mainMenuMusicIndex = 1;

	public float musicVolume = 0.6f;
	public float ambientVolume = 0.5f;
	public float eventMusicVolume = 0.7f;
	public float buttonClickVolume = 0.5f;
	public float fireworksLaunchVolume = 0.6f;
	public float halloweenLavaVolume = 0.6f;
	public float spiritVolume = 0.5f;
	/// <summary>
	/// Effects further than this from the local player are not heard.
	/// </summary>
	public float maxSoundDistance = 10f;
	public float musicFadeOutTime = 1f;
	/// <summary>
	/// The length given for an effect whose clip does not tell its own.
	/// </summary>
	public float sfxLength = 1f;

	public AudioSource musicSource;
	public AudioSource ambientSource;
	public AudioSource eventMusicSource;
	public AudioSource sfxSource;

	private int currentMusicIndex;
	private string currentAmbient = string.Empty;
	private bool isEventMusicOn;
	private bool isMuted;
	private float musicFadeFactor = 1f;
	private Coroutine fadeCoroutine;

	/// <summary>
	/// The last effect played, with its volume; nothing else reads effects back.
	/// </summary>
	public SoundType lastSoundType = SoundType.None;
	public float lastSoundVolume;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		if (musicSource == null) musicSource = gameObject.AddComponent<AudioSource>();
		if (ambientSource == null) ambientSource = gameObject.AddComponent<AudioSource>();
		if (eventMusicSource == null) eventMusicSource = gameObject.AddComponent<AudioSource>();
		if (sfxSource == null) sfxSource = gameObject.AddComponent<AudioSource>();
		isMuted = ConfigData.muteAudio;
	}

	#region Music
	public void PlayMusic(int musicIndex)
	{
		StopFade();
		if (ConfigData.GetMusicRealIndex(musicIndex) == 0)
		{
			StopMusic();
			return;
		}
		currentMusicIndex = musicIndex;
		musicFadeFactor = 1f;
		musicSource.clip = LoadClip("Music", musicNames[musicIndex]);
		musicSource.loop = true;
		UpdateVolumes();
		musicSource.Play();
	}

	public void PlayMainMenuMusic()
	{
		if (IsPlayingMusicSameAsWanted(mainMenuMusicIndex))
		{
			return;
		}
		PlayMusic(mainMenuMusicIndex);
	}

	/// <summary>
	/// Plays the track after the given one (after the last comes 0, no music) and returns its index.
	/// </summary>
	public int PlayNextMusic(int musicIndex)
	{
		int next = (musicIndex + 1) % musicNames.Length;
		PlayMusic(next);
		return next;
	}

	public int PlayPreviousMusic(int musicIndex)
	{
		int previous = (musicIndex - 1 + musicNames.Length) % musicNames.Length;
		PlayMusic(previous);
		return previous;
	}

	public string GetMusicName(int musicIndex)
	{
		return musicNames[ConfigData.GetMusicRealIndex(musicIndex)];
	}

	public void StopMusic()
	{
		StopFade();
		currentMusicIndex = 0;
		musicSource.Stop();
	}

	public void FadeOutMusic()
	{
		if (!IsMusicPlaying())
		{
			return;
		}
		StopFade();
		fadeCoroutine = StartCoroutine(FadeOutMusicRoutine());
	}

	IEnumerator FadeOutMusicRoutine()
	{
		while (musicFadeFactor > 0f)
		{
			musicFadeFactor = Mathf.Max(0f, musicFadeFactor - Time.deltaTime / musicFadeOutTime);
			UpdateVolumes();
			yield return null;
		}
		fadeCoroutine = null;
		StopMusic();
	}

	void StopFade()
	{
		if (fadeCoroutine != null)
		{
			StopCoroutine(fadeCoroutine);
			fadeCoroutine = null;
		}
	}

	public bool IsMusicPlaying()
	{
		return currentMusicIndex != 0 && musicSource.isPlaying;
	}

	public bool IsPlayingMusicSameAsWanted(int musicIndex)
	{
		return IsMusicPlaying() && currentMusicIndex == musicIndex;
	}

	/// <summary>
	/// The music's volume in decibels as a mixer shows it: 0 at full volume, -80 when silent.
	/// </summary>
	public float GetNormalMusicVolume()
	{
		float volume = musicSource.volume;
		if (volume <= 0.0001f)
		{
			return -80f;
		}
		return Mathf.Max(-80f, 20f * Mathf.Log10(volume));
	}
	#endregion

	#region Ambient and event music
	public void PlayAmbient(string ambientIndex)
	{
		currentAmbient = ambientIndex;
		ambientSource.clip = LoadClip("Ambient", ambientIndex);
		ambientSource.loop = true;
		UpdateVolumes();
		ambientSource.Play();
	}

	public void StopAmbient()
	{
		currentAmbient = string.Empty;
		ambientSource.Stop();
	}

	/// <summary>
	/// Plays an event's own track over the world's music, which stays silent until StopEventMusic.
	/// The track starts after the delay (the event's start sound).
	/// </summary>
	public void PlayEventMusic(int musicIndex, float delay, WorldRandomEventType eventType)
	{
		isEventMusicOn = true;
		eventMusicSource.clip = LoadClip("Music", musicNames[ConfigData.GetMusicRealIndex(musicIndex)]);
		eventMusicSource.loop = true;
		UpdateVolumes();
		StartCoroutine(PlayEventMusicAfter(delay));
	}

	IEnumerator PlayEventMusicAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (isEventMusicOn)
		{
			eventMusicSource.Play();
		}
	}

	public void StopEventMusic()
	{
		isEventMusicOn = false;
		eventMusicSource.Stop();
		UpdateVolumes();
	}
	#endregion

	#region Mute
	public void MuteAudio()
	{
		isMuted = true;
		UpdateVolumes();
	}

	public void UnmuteAudio()
	{
		isMuted = false;
		UpdateVolumes();
	}

	public bool IsMuteActive()
	{
		return isMuted;
	}

	void UpdateVolumes()
	{
		float on = isMuted ? 0f : 1f;
		musicSource.volume = isEventMusicOn ? 0f : musicVolume * musicFadeFactor * on;
		ambientSource.volume = currentAmbient.Length > 0 ? ambientVolume * on : 0f;
		eventMusicSource.volume = isEventMusicOn ? eventMusicVolume * on : 0f;
	}
	#endregion

	#region Sound effects
	public void PlayButtonClick()
	{
		PlaySFX(SoundType.None, 0f, -1, buttonClickVolume);
	}

	public void PlaySelectionClick()
	{
		PlaySFX(SoundType.None, 0f, -1, buttonClickVolume);
	}

	/// <summary>
	/// Plays an effect and returns its length in seconds (0 when it is not heard).
	/// </summary>
	public float PlaySFX(SoundType soundType, float distance = 0f, int audioIndex = -1)
	{
		return PlaySFX(soundType, distance, audioIndex, 1f);
	}

	/// <summary>
	/// An effect of a block (its own sound for breaking, placing, using...).
	/// </summary>
	public float PlaySFX(SoundType soundType, World.BlockType blockType, float distance = 0f, int audioIndex = -1)
	{
		return PlaySFX(soundType, distance, audioIndex, 1f);
	}

	/// <summary>
	/// An effect that sounds by the material it touches (steps, landing).
	/// </summary>
	public float PlaySFX(SoundType soundType, World.BlockMaterialClass materialClass, float distance = 0f, int audioIndex = -1)
	{
		return PlaySFX(soundType, distance, audioIndex, 1f);
	}

	public float PlaySFX(SoundType soundType, AIEnemyType aiEnemyType, float distance = 0f, int audioIndex = -1)
	{
		return PlaySFX(soundType, distance, audioIndex, 1f);
	}

	float PlaySFX(SoundType soundType, float distance, int audioIndex, float volume)
	{
		if (isMuted || distance >= maxSoundDistance)
		{
			return 0f;
		}
		lastSoundType = soundType;
		lastSoundVolume = volume * ConfigData.sfxVolume * (1f - Mathf.Max(0f, distance) / maxSoundDistance);
		sfxSource.clip = LoadClip("SFX", soundType.ToString());
		sfxSource.volume = lastSoundVolume;
		sfxSource.Play();
		return sfxSource.clip != null && sfxSource.clip.length > 0f ? sfxSource.clip.length : sfxLength;
	}

	/// <summary>
	/// The clips are loaded by name from Resources/Audio/&lt;kind&gt;/.
	/// </summary>
	AudioClip LoadClip(string kind, string clipName)
	{
		return Resources.Load<AudioClip>("Audio/" + kind + "/" + clipName);
	}
	#endregion
}
