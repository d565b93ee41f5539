/*
 * Holds inspector-set lookup tables keyed by block type: frame animations and meter sprites per
 * hot spot, eyelid sprites and positions, and UI wrapper offsets. The object is kept across scene
 * loads while playing. MyStart prepares every animation hot spot once through Init, which expands
 * repeated frames into realFramesArray. The animation and meter getters run MyStart themselves if
 * it has not run yet, so calls made before Start still see prepared data. Lookups scan linearly,
 * and a missing entry yields null, false or the default value.
 */
using UnityEngine;

public class WearableAnimationStorage : MonoBehaviour {

	/// <summary>
	/// Ensures hot-spot Init runs only once, whether it is triggered by Start or by an earlier
	/// getter call.
	/// </summary>
	private bool isStarted = false;

	public GameObject wearableAnimatorPrefab;
	public AnimationsArray[] animationsArray;

	public GameObject wearableMeterPrefab;
	public MeterArray[] metersArray;

	public EyeLidsBlockArray[] eyeLidsBlockArray;
	public Sprite defaultMaleEyeLidsSprite;
	public Sprite defaultFemaleEyeLidsSprite;
	public Vector2 defaultEyeLidsLocalPosition;

	public PlayerUIWrapperOffsetArray[] playerUIWrapperOffsetArray;

	void Awake() {
		if (Application.isPlaying) {
			DontDestroyOnLoad(this);
		}
	}

	void Start () {
		if (!isStarted) {
			MyStart();
		}
	}	

	void MyStart() {
		if (animationsArray != null) {
			for (int i = 0; i < animationsArray.Length; i++) {
				// Every entry's hotSpotsArray must be assigned here, otherwise this loop throws.
				for (int k = 0; k < animationsArray[i].hotSpotsArray.Length; k++) {
					animationsArray[i].hotSpotsArray[k].Init();
				}
			}
		}

		isStarted = true;
	}

	// Animation Getters

	public AnimationsArray GetAnimationArray(World.BlockType blockType) {
		if (!isStarted) {			
			MyStart();
		}

		// The first entry with a matching blockType wins, so later duplicates are never returned.
		// Null means the block has no animation table.
		for (int i = 0; i < animationsArray.Length; i++) {
			if (animationsArray[i].blockType == blockType) {
				return animationsArray[i];
			}
		}	

		return null;
	}

	public bool ContainsBlockTypeAnimation (World.BlockType blockType, AnimationHotSpots animationHotSpot) {
		if (!isStarted) {
			MyStart();
		}

		for (int i = 0; i < animationsArray.Length; i++) {
			// Unlike GetAnimationArray, a later entry with the same block type is still checked if
			// an earlier one lacks the hot spot.
			if (animationsArray[i].blockType == blockType && animationsArray[i].GetHotSpotArrayIndexByHotSpot(animationHotSpot) != -1) {
				return true;
			}
		}

		return false;
	}

	// Meter Getters

	public MeterArray GetMeterArray(World.BlockType blockType) {
		if (!isStarted) {
			MyStart();
		}

		for (int i = 0; i < metersArray.Length; i++) {
			if (metersArray[i].blockType == blockType) {
				return metersArray[i];
			}
		}	

		return null;
	}

	public bool ContainsBlockTypeMeter (World.BlockType blockType, AnimationHotSpots animationHotSpot) {
		if (!isStarted) {
			MyStart();
		}

		for (int i = 0; i < metersArray.Length; i++) {
			if (metersArray[i].blockType == blockType && metersArray[i].GetMeterHotSpotArrayIndexByHotSpot(animationHotSpot) != -1) {
				return true;
			}
		}

		return false;
	}

	// Misc Getters

	public Sprite GetEyeLidsSprite(World.BlockType blockType, PlayerData.Gender gender) {
		// Unlike the animation tables, these entries are null-checked. A matching entry returns
		// its sprite even if that sprite is null; the defaults apply only when no entry matches.
		for (int i = 0; i < eyeLidsBlockArray.Length; i++) {
			if (eyeLidsBlockArray[i] != null && eyeLidsBlockArray[i].blockType == blockType) {
				if (gender == PlayerData.Gender.Male) {
					return eyeLidsBlockArray[i].maleSprite;
				}
				else {
					return eyeLidsBlockArray[i].femaleSprite;
				}
			}
		}

		if (gender == PlayerData.Gender.Male) {
			return defaultMaleEyeLidsSprite;
		}
		else {
			return defaultFemaleEyeLidsSprite;
		}
	}

	public Vector2 GetEyeLidsLocalPosition(World.BlockType blockType) {
		for (int i = 0; i < eyeLidsBlockArray.Length; i++) {
			if (eyeLidsBlockArray[i] != null && eyeLidsBlockArray[i].blockType == blockType) {
				return eyeLidsBlockArray[i].localPosition;
			}
		}

		return defaultEyeLidsLocalPosition;
	}

	public Vector2 GetPlayerUIWrapperLocalPosition(World.BlockType blockType, Vector3 originalLocalPosition) {
		for (int i = 0; i < playerUIWrapperOffsetArray.Length; i++) {
			if (playerUIWrapperOffsetArray[i] != null && playerUIWrapperOffsetArray[i].blockType == blockType) {
				// The 2D offset is widened to a Vector3 with z 0, and z is dropped on return. For
				// example, (1, 2, 5) plus (0.5, -1) gives (1.5, 1).
				return (Vector2)(originalLocalPosition + (Vector3)playerUIWrapperOffsetArray[i].offset);
			}
		}

		return (Vector2)originalLocalPosition;
	}

	public Vector2 GetPlayerUIWrapperOffsetFromOriginal(World.BlockType blockType) {
		for (int i = 0; i < playerUIWrapperOffsetArray.Length; i++) {
			if (playerUIWrapperOffsetArray[i] != null && playerUIWrapperOffsetArray[i].blockType == blockType) {
				return playerUIWrapperOffsetArray[i].offset;
			}
		}

		return Vector2.zero;
	}

	// Animation Classes

	[System.Serializable]
	public class AnimationsArray {
		public World.BlockType blockType;
		public HotSpotsArray[] hotSpotsArray;

		public string helper = string.Empty;

		/// <summary>
		/// Returns the index of the first entry with this hot spot, or -1. Callers treat -1 as
		/// absent.
		/// </summary>
		public int GetHotSpotArrayIndexByHotSpot(AnimationHotSpots animationHotSpot) {
			for (int i = 0; i < hotSpotsArray.Length; i++) {
				if (hotSpotsArray[i].animationHotSpot == animationHotSpot) {
					return i;
				}
			}

			return -1;
		}
	}

	[System.Serializable]
	public class HotSpotsArray {

		public string helper;
		public AnimationHotSpots animationHotSpot;
		public WearableAnimatorJalvovik.WearableAnimationType wearableAnimatioType;
	

		public float minAlpha;
		public float maxAlpha;
		public float fadeSpeed;
		public int frameRate = 10;
		public AnimationNames[] doNotPlayWhenAnimationIsPlaying;

		public bool checkInput;

		private float timeToStayInOneFrame;

		public Vector2 myPosition;

		public FramesArray[] framesArray;

		/// <summary>
		/// A runtime-only expanded copy built by Init. It is neither saved nor shown in the
		/// inspector.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public FramesArray[] realFramesArray;

		public void Init() {
			// Seconds per frame, e.g. a frameRate of 10 gives 0.1.
			timeToStayInOneFrame = 1f / frameRate;

			for (int i = 0; i < framesArray.Length; i++) {
				// Records each authored frame's index, so the expanded copies can still report
				// which source frame they came from.
				framesArray[i].SetFrameNumber(i);
			}

			int realFrameArrayLenght = 0;
			for (int i = 0; i < framesArray.Length; i++) {
				// A frameCount of 0 takes one slot, and any other value takes that many slots. For
				// example, counts 0, 3, 2 give 1 + 3 + 2 = 6 slots.
				if (framesArray[i].frameCount == 0) {
					realFrameArrayLenght += 1;
				}
				else {
					realFrameArrayLenght += framesArray[i].frameCount;
				}
			}

			// The array only grows when some frame repeats. When every count is 0 or 1, the
			// lengths match and the else branch copies one-to-one.
			if (realFrameArrayLenght > framesArray.Length) {
				realFramesArray = new FramesArray[realFrameArrayLenght];
				realFrameArrayLenght = 0;

				for (int i = 0; i < framesArray.Length; i++) {
					if (framesArray[i].frameCount == 0) {
						realFramesArray[realFrameArrayLenght] = new FramesArray();
						realFramesArray[realFrameArrayLenght].sprite = framesArray[i].sprite;
						realFramesArray[realFrameArrayLenght].pivot = framesArray[i].pivot;
						realFramesArray[realFrameArrayLenght].frameCount = 0;
						realFramesArray[realFrameArrayLenght].SetFrameNumber(framesArray[i].GetFrameNumber());
						realFrameArrayLenght++;
					}
					else {
						// Each repeat is a separate object with the same sprite, pivot and source
						// frame number. Every copy gets a frameCount of 0.
						for (int k = 0; k < framesArray[i].frameCount; k++) {
							realFramesArray[realFrameArrayLenght] = new FramesArray();
							realFramesArray[realFrameArrayLenght].sprite = framesArray[i].sprite;
							realFramesArray[realFrameArrayLenght].pivot = framesArray[i].pivot;
							realFramesArray[realFrameArrayLenght].frameCount = 0;
							realFramesArray[realFrameArrayLenght].SetFrameNumber(framesArray[i].GetFrameNumber());
							realFrameArrayLenght++;
						}
					}
				}

				for (int i = 0; i < realFramesArray.Length; i++) {
					realFramesArray[i].frameCount = 0;
				}
			}
			else {
				realFramesArray = new FramesArray[framesArray.Length];
				for (int i = 0; i < framesArray.Length; i++) {
					realFramesArray[i] = new FramesArray();
					realFramesArray[i].sprite = framesArray[i].sprite;
					realFramesArray[i].pivot = framesArray[i].pivot;
					realFramesArray[i].frameCount = 0;
					realFramesArray[i].SetFrameNumber(framesArray[i].GetFrameNumber());
				}
			}
		}

		public float GetTimeToStayInOneFrame() {
			return timeToStayInOneFrame;
		}
	}

	[System.Serializable]
	public class FramesArray {
		public Sprite sprite;

		public Vector2 pivot;

		public int frameCount;

		/// <summary>
		/// The index of this frame in the authored framesArray, set by Init. Copies in
		/// realFramesArray keep their source frame's index.
		/// </summary>
		private int realFrameNumber;

		public void SetFrameNumber(int frameNumber) {
			realFrameNumber = frameNumber;
		}

		public int GetFrameNumber() {
			return realFrameNumber;
		}
	}

	// Meter Classes

	[System.Serializable]
	public class MeterArray {
		public World.BlockType blockType;
		public MeterHotSpotsArray[] meterHotSpotsArray;

		public string helper = string.Empty;

		/// <summary>
		/// The same first-match search as for animations, over the meter hot spots. Returns -1 when
		/// the hot spot is absent.
		/// </summary>
		public int GetMeterHotSpotArrayIndexByHotSpot(AnimationHotSpots animationHotSpot) {
			for (int i = 0; i < meterHotSpotsArray.Length; i++) {
				if (meterHotSpotsArray[i].animationHotSpot == animationHotSpot) {
					return i;
				}
			}

			return -1;
		}
	}

	[System.Serializable]
	public class MeterHotSpotsArray {

		public string helper;
		public AnimationHotSpots animationHotSpot;
		public AnimationNames[] doNotShowWhenAnimationIsPlaying;

		public Vector2 myPosition;

		/// <summary>
		/// WearableMeter indexes pivots with the same index as sprites, so pivots needs at least as
		/// many entries as sprites.
		/// </summary>
		public Sprite[] sprites;
		public Vector2[] pivots;
	}

	[System.Serializable]
	public class EyeLidsBlockArray {
		public World.BlockType blockType;
		public Sprite maleSprite;
		public Sprite femaleSprite;
		public Vector2 localPosition;

		public string helper = string.Empty;
	}

	[System.Serializable]
	public class PlayerUIWrapperOffsetArray {
		public World.BlockType blockType;
		public Vector2 offset;

		public string helper = string.Empty;
	}
}
