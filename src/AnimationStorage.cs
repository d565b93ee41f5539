/*
 * Stores, per block type, a wearable's UI sprite, frame sprites, pivots and per-hot-spot animation
 * frame lists, and grows that list one entry at a time. ExpandArrayWith rebuilds the array by
 * copying it out and back through DeepCopyArray, which clones each entry with
 * DeepCopyArrayElement. Nested arrays and wrapper objects are rebuilt, while Sprite references and
 * value fields are assigned as they are.
 */
using UnityEngine;

using UnityEngine.Events;

[ExecuteInEditMode]
public class AnimationStorage : MonoBehaviour {
	/// <summary>
	/// Set by MyStart, so Start only runs setup while it is still false.
	/// </summary>
	private bool isStarted = false;

	public WearableArray[] wearables;
	
	// Use this for initialization
	void Start () {
		if(!isStarted) MyStart();

	}
	
	void MyStart(){
		isStarted =true;
	}

	/// <summary>
	/// Needs wearables, and every nested array of each entry including the new one, to be non-null,
	/// or the copies throw. With three entries, the array grows to four and the argument lands at
	/// index 3.
	/// </summary>
	public void ExpandArrayWith(WearableArray wearableArray){
		//Make a temp copy
		WearableArray[] tempCopy = new WearableArray[wearables.Length];
		DeepCopyArray(wearables,tempCopy);
		
		//Create new empty array
		wearables = new WearableArray[wearables.Length+1];
		
		//Copy back from backup
		DeepCopyArray(tempCopy,wearables);
		
		//Add the item to the new array
		wearables[wearables.Length-1] = wearableArray;
		
		// This second round trip replaces the stored argument with its own copy, so later edits to
		// the caller's object don't reach this array.
		tempCopy = new WearableArray[wearables.Length];
		DeepCopyArray(wearables,tempCopy);
		
		wearables = new WearableArray[wearables.Length];
		DeepCopyArray(tempCopy,wearables);
	}

	/// <summary>
	/// copyTo must be at least as long as original; passing the slot by ref lets each new copy be
	/// written straight into it.
	/// </summary>
	void DeepCopyArray(WearableArray[] original, WearableArray[] copyTo){
		for(int i =0; i < original.Length;i++){
			DeepCopyArrayElement(original[i],ref copyTo[i]);
		}
	}
	
	public void DeepCopyArrayElement(WearableArray original, ref WearableArray copyTo){
		copyTo = new WearableArray();
		copyTo.helper = original.helper;
		copyTo.blockType = original.blockType;
		copyTo.uiSprite = original.uiSprite;

		copyTo.sprites = new Sprite[original.sprites.Length];
		for(int n =0; n<original.sprites.Length;n++){
			copyTo.sprites[n] = original.sprites[n];
		}

		copyTo.pivots = new Vector2[original.pivots.Length];
		for(int n =0; n<original.pivots.Length;n++){
			copyTo.pivots[n] = original.pivots[n];
		}

		// Hot spots and their animations get fresh wrapper objects down to the spriteIndex arrays,
		// so the copy shares no array with the original.
		copyTo.animationHotSpots = new AnimationHotSpotArray[original.animationHotSpots.Length];
		for(int n =0; n<original.animationHotSpots.Length;n++){
			copyTo.animationHotSpots[n] = new AnimationHotSpotArray();
			copyTo.animationHotSpots[n].helper = original.animationHotSpots[n].helper;
			copyTo.animationHotSpots[n].animationHotSpot = original.animationHotSpots[n].animationHotSpot;
			copyTo.animationHotSpots[n].defaultSpriteIndex = original.animationHotSpots[n].defaultSpriteIndex;
			copyTo.animationHotSpots[n].defaultAlternativeSpriteIndex = original.animationHotSpots[n].defaultAlternativeSpriteIndex;

			copyTo.animationHotSpots[n].animations = new AnimationsArray[original.animationHotSpots[n].animations.Length];
			for(int n2 =0; n2<original.animationHotSpots[n].animations.Length;n2++){
				copyTo.animationHotSpots[n].animations[n2] = new AnimationsArray();
				copyTo.animationHotSpots[n].animations[n2].helper = original.animationHotSpots[n].animations[n2].helper;
				copyTo.animationHotSpots[n].animations[n2].animation = original.animationHotSpots[n].animations[n2].animation;

				copyTo.animationHotSpots[n].animations[n2].spriteIndex = new int[original.animationHotSpots[n].animations[n2].spriteIndex.Length];
				for(int n3 =0; n3<original.animationHotSpots[n].animations[n2].spriteIndex.Length;n3++){
					copyTo.animationHotSpots[n].animations[n2].spriteIndex[n3] = original.animationHotSpots[n].animations[n2].spriteIndex[n3];
				}

			}
			
		}
	}

	[System.Serializable]
	public class WearableArray
	{
		public string helper = string.Empty;
		public World.BlockType blockType;
		public Sprite uiSprite;
		public Sprite[] sprites;
		public Vector2[] pivots;
		public AnimationHotSpotArray[] animationHotSpots;
	}
	[System.Serializable]
	public class AnimationHotSpotArray
	{
		public string helper = string.Empty;
		public AnimationHotSpots animationHotSpot;
		public int defaultSpriteIndex;
		public int defaultAlternativeSpriteIndex;
		public AnimationsArray[] animations;
	}
	[System.Serializable]
	public class AnimationsArray
	{
		public string helper = string.Empty;
		public AnimationNames animation;
		public int[] spriteIndex;
	}

}
