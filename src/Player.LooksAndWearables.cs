using System.Collections.Generic;
using UnityEngine;

public partial class Player : MonoBehaviour
{
	public enum Direction
	{
		Center = 0,
		Up = 1,
		UpRight = 2,
		Right = 3,
		DownRight = 4,
		Down = 5,
		DownLeft = 6,
		Left = 7,
		UpLeft = 8
	}

	public static readonly int pupilsOriginalOrderInLayer = 54;
	public static readonly int eyeLidsOriginalOrderInLayer = 63;
	public static readonly int nameOrderInLayer = 120;
	public static readonly int wrenchOrderInLayer = 120;
	public static readonly int jumpModeParticleOriginalOrderInLayer = 5;
	public static readonly int dustAndSplashOriginalOrderInLayer = 100;

	private struct PlayerAnimator
	{
		public Animator animator;
		public AnimationHotSpots animationHotSpot;
	}

	public void SetPlayerSortingOrderName(BlockSortingLayerType blockSortingLayerType)
	{

		pupilLeftSpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
		pupilRightSpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();

		eyeLidsSpriteRendererMale.sortingLayerName = blockSortingLayerType.ToString();
		eyeLidsSpriteRendererFemale.sortingLayerName = blockSortingLayerType.ToString();


		if(playerNameTextMeshPro != null)
		{
			playerNameTextMeshPro.sortingLayerID = SortingLayer.NameToID(blockSortingLayerType.ToString());
		}


		if (playerNameSubMesh != null)
		{
			playerNameSubMesh.renderer.sortingLayerName = blockSortingLayerType.ToString();
		}

		if (wrenchSpriteRenderer != null)
		{
			wrenchSpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
		}

		playerHeadAnimator.SetSortingLayerName(blockSortingLayerType);

		playerTorsoAnimator.SetSortingLayerName(blockSortingLayerType);

		playerTopArmAnimator.SetSortingLayerName(blockSortingLayerType);

		playerBottomArmAnimator.SetSortingLayerName(blockSortingLayerType);

		playerLegsAnimator.SetSortingLayerName(blockSortingLayerType);

		playerBackAnimator.SetSortingLayerName(blockSortingLayerType);

		playerTopArmAnimator.SetEffectSortingLayerName(blockSortingLayerType);


		currentPlayerSortingLayerType = blockSortingLayerType;
	}

	
	public void SetPlayerAlpha(float alpha)
	{
		tempColorForSetPlayerAlpha = pupilLeftSpriteRenderer.color;
		tempColorForSetPlayerAlpha.a = alpha;
		pupilLeftSpriteRenderer.color = tempColorForSetPlayerAlpha;

		tempColorForSetPlayerAlpha = pupilRightSpriteRenderer.color;
		tempColorForSetPlayerAlpha.a = alpha;
		pupilRightSpriteRenderer.color = tempColorForSetPlayerAlpha;

		playerHeadAnimator.SetAlpha(alpha);

		playerTorsoAnimator.SetAlpha(alpha);

		playerTopArmAnimator.SetAlpha(alpha);

		playerBottomArmAnimator.SetAlpha(alpha);

		playerLegsAnimator.SetAlpha(alpha);

		playerBackAnimator.SetAlpha(alpha);
	}

	public void SetPlayerAllHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness)
	{
		SetPlayerSkinHueSatBright(hueSaturationBrightness);
		SetPlayerEyebrowsHueSatBright(hueSaturationBrightness);
		SetPlayerEyeballsHueSatBright(hueSaturationBrightness);
		SetPlayerOtherHueSatBright(hueSaturationBrightness);
	}

	public void SetPlayerAllHueSatBrightToNormal()
	{
		if (myPlayerData != null)
		{
			SetPlayerSkinHueSatBright(ConfigData.GetSkinColor(myPlayerData.skinColorIndex));
			SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(myPlayerData.skinColorIndex));
		}
		else
		{
			SetPlayerSkinHueSatBright(ConfigData.defaultSkinHueSatBright);
			SetPlayerEyebrowsHueSatBright(ConfigData.defaultEyebrowsHueSatBright);
		}
		
		SetPlayerEyeballsHueSatBright(ConfigData.playerNormalEyeballsHueSatBright);
		SetPlayerOtherHueSatBright(ConfigData.playerNormalOtherHueSatBright);
	}

	public void SetPlayerSkinAndOtherHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness)
	{
		SetPlayerSkinHueSatBright(hueSaturationBrightness);
		SetPlayerEyebrowsHueSatBright(hueSaturationBrightness);
		SetPlayerOtherHueSatBright(hueSaturationBrightness);
	}

	public void SetPlayerSkinAndOtherHueSatBrightToNormal()
	{
		
		SetPlayerSkinHueSatBright(ConfigData.GetSkinColor(myPlayerData.skinColorIndex));
		SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(myPlayerData.skinColorIndex));
		SetPlayerOtherHueSatBright(ConfigData.playerNormalOtherHueSatBright);
	}


	public void SetPlayerEyebrowsHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness)
	{
		//Make sure the value doesn't match before going further:
		if (currentEyebrowsHueSaturationBrightness != hueSaturationBrightness)
		{
			eyebrowsHueSatBrightSpriteRenderer.GetPropertyBlock(tempMaterialPropertyBlock);
			tempMaterialPropertyBlock.SetColor("_Color", hueSaturationBrightness.tintColor);
			eyebrowsHueSatBrightSpriteRenderer.SetPropertyBlock(tempMaterialPropertyBlock);
			eyebrowsHueSatBrightSpriteRenderer.color = Functions.HSLToColor(hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);

			currentEyebrowsHueSaturationBrightness = hueSaturationBrightness;
		}
	}

	public void SetPlayerSkinHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness)
	{
		//Make sure the value doesn't match before going further:
		if (currentSkinHueSaturationBrightness != hueSaturationBrightness)
		{
			for (int i = 0; i < skinHueSatBrightSpriteRenderers.Length; i++)
			{
				skinHueSatBrightSpriteRenderers[i].GetPropertyBlock(tempMaterialPropertyBlock);
				tempMaterialPropertyBlock.SetColor("_Color", hueSaturationBrightness.tintColor);
				skinHueSatBrightSpriteRenderers[i].SetPropertyBlock(tempMaterialPropertyBlock);
				skinHueSatBrightSpriteRenderers[i].color = Functions.HSLToColor(hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);
			}

			currentSkinHueSaturationBrightness = hueSaturationBrightness;
		}
	}
	public void SetPlayerEyeballsHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness)
	{
		//Make sure the value doesn't match before going further:
		if (currentEyeballsHueSaturationBrightness != hueSaturationBrightness)
		{
			eyeballsHueSatBrightSpriteRenderer.GetPropertyBlock(tempMaterialPropertyBlock);
			tempMaterialPropertyBlock.SetColor("_Color", hueSaturationBrightness.tintColor);
			eyeballsHueSatBrightSpriteRenderer.SetPropertyBlock(tempMaterialPropertyBlock);
			eyeballsHueSatBrightSpriteRenderer.color = Functions.HSLToColor(hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);

			currentEyeballsHueSaturationBrightness = hueSaturationBrightness;
		}
	}

	public void SetPlayerOtherHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness)
	{
		//Make sure the value doesn't match before going further:
		if (currentOtherHueSaturationBrightness != hueSaturationBrightness)
		{
			for (int i = 0; i < otherHueSatBrightSpriteRenderers.Length; i++)
			{
				otherHueSatBrightSpriteRenderers[i].color = hueSaturationBrightness.tintColor;
			}

			currentOtherHueSaturationBrightness = hueSaturationBrightness;
		}
	}
	
	public void ChangeSkinColor_DEBUG()
	{
		int index = myPlayerData.skinColorIndex;
		index += 1;
		if (index >= ConfigData.skinHueSatBrightValues.Length)
		{
			index = 0;
		}
		ChangeSkinColor(index);
	}

	public void ChangeSkinColor(int index)
	{
		myPlayerData.skinColorIndex = index;
		SetPlayerSkinAndOtherHueSatBrightToNormal();
	}
	
	

	public void ChangeDefaultFaceAnimation_DEBUG()
	{
		int index = myPlayerData.defaultFaceAnimationIndex;
		index += 1;
		if (index >= ConfigData.faceAnimations.Length)
		{
			index = 0;
		}
		ChangeDefaultFaceAnimation(index);
	}

	public void ChangeDefaultFaceAnimation(int index)
	{
		myPlayerData.defaultFaceAnimationIndex = index;
		SetFacialExpression(ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex), 0.0f);
	}

	//Overloading for Index Methods:
	public void DoFaceExpression(int index)
	{
		DoFaceExpression(ConfigData.GetFaceAnimation(index));
	}


	public void DoFaceExpression(AnimationNames animation)
	{
		SetFacialExpression(animation, ConfigData.keepFaceExpressionOnTime);
	}

	public void DoBodyExpression(int index)
	{
		AnimationNames bodyExpression = ConfigData.GetBodyExpression(index);

		Dictionary<AnimationNames, ConfigData.ExpressionConfig> facialExpressionList = ConfigData.GetFacialExpressionList();

		if (facialExpressionList.ContainsKey(bodyExpression))
		{
			bool hasExperience = myPlayerData.experienceLevel >= facialExpressionList[bodyExpression].experienceNeeded;

			if ((int)StaticPlayer.playerData.playerAdminStatus >= (int)PlayerData.AdminStatus.AdminStatus_Admin)//Bypass if you are admin.
			{
				hasExperience = true;
			}

			if (hasExperience)
			{
				PlayMainAnimation(bodyExpression, 0.0f, 0.0f, 0.0f);
			}
		}
	}


	public void ChangePlayerId_DEBUG()
	{
		if(myPlayerData.playerId == "13")
		{
			myPlayerData.playerId = string.Empty;
		}
		else
		{
			myPlayerData.playerId = "13";
		}

		Debug.Log("Player ID: " + myPlayerData.playerId);
	}

	private void SetPlayerJumpModeIfNeeded(AnimationHotSpots animationHotSpot, World.BlockType blockType)
	{

		if(ConfigData.GetPlayerJumpModeAnimationHotSpot() == animationHotSpot)
		{
			jumpMode = ConfigData.GetPlayerJumpModeForBlock(blockType);

			if(ConfigData.useCollectableAnimation && capeFrostParticleSystem != null)
			{
				if(jumpMode == PlayerJumpMode.Parachute)
				{
					capeFrostParticleSystem.gameObject.SetActive(true);
				}
				else
				{
					capeFrostParticleSystem.gameObject.SetActive(false);
				}
			}
		}
	}

	public void ChangeWearableRemote(AnimationHotSpots animationHotSpot, World.BlockType blockType)
	{
		// We don't really need the World.BlockType for the database since we can get it from
		// Items.cs from the animation hotspot value but I want to set up a simpler and safer way
		// for future expansion. One possibility is 'Default Wearables' like the pants you get
		// when you are level '1' and that way you always have something to wear when you take off
		// another clothing item. As of right now if we removed the white clothing block from a rotated
		// world then if you take off your parachute there is nothing to wear for that slot.
		
		myPlayerData.SetPlayerHotSpot((int)animationHotSpot, blockType);
		
		SetAnimationHotSpot(animationHotSpot, blockType);
		
		ControllerHelper.audioManager.PlaySFX(
			AudioManager.SoundType.ChangeWearable,
			isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(myTransform));
	}

	// Note: Use this most of the time if you want full updating through the network and database.
	public List<World.BlockType> ChangeWearable(World.BlockType blockType)
	{
		AnimationHotSpots[] animationHotSpots = ControllerHelper.genericStorage.GetAnimationHotSpots(blockType);

		List<World.BlockType> takenOff = new List<World.BlockType>();
		World.BlockType tempBlockType = World.BlockType.None;

		for (int i = 0; i < animationHotSpots.Length; i++)
		{
			AnimationHotSpots ah = animationHotSpots[i];
			
			if(myPlayerData.GetPlayerHotSpot((int)ah) !=
				PlayerData.GetAnimationHotSpotDefaultBlockType(ah, myPlayerData.gender))
			{
				tempBlockType = myPlayerData.GetPlayerHotSpot((int)ah);
				ChangeWearableToDefault(myPlayerData.GetPlayerHotSpot((int)ah), false);

				if(!takenOff.Contains(tempBlockType))
				{
					takenOff.Add(tempBlockType);
				}
			}
			
			// We need to do this in two separate steps since when we do the networking
			// we need to clear the gameobject reference in between so it doesn't keep
			// sending the network updates. Better if we set up a proper GC style
			// reference counting.
			
			myPlayerData.SetPlayerHotSpot((int)ah, blockType);
			SetAnimationHotSpot(ah, blockType);
			OutgoingMessages.SendWearableChange((int)ah, blockType);
		}
		
		// If we call this method then it means that we are not equipping a wearable from a database
		// where the skin color is set so it needs to be set afterwards.
		if(ConfigData.IsBlockSkinColorIndexOverriding(ConfigData.GetBlockSkinColorIndex(blockType)) &&
			myPlayerData.skinColorIndex != ConfigData.GetBlockSkinColorIndex(blockType))
		{
			ChangeSkinColor(ConfigData.GetBlockSkinColorIndex(blockType));
		}
		
		ControllerHelper.audioManager.PlaySFX(
			AudioManager.SoundType.ChangeWearable,
			isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(myTransform));

		return takenOff;
	}
	
	public void ChangeWearableToDefault(World.BlockType originalBlockType, bool playAudio = true)
	{
		// Reset to default.
		AnimationHotSpots[] animationHotSpots = ControllerHelper.genericStorage.GetAnimationHotSpots(originalBlockType);
		World.BlockType tempBlockType = World.BlockType.None;
		
		for (int i = 0; i < animationHotSpots.Length; i++)
		{
			tempBlockType = PlayerData.GetAnimationHotSpotDefaultBlockType(animationHotSpots[i], myPlayerData.gender);
			
			// We need to do this in two separate steps since when we do the networking
			// we need to clear the gameobject reference in between so it doesn't keep
			// sending the network updates. Better if we set up a proper GC style
			// reference counting.
			
			// Update the player entry in the database.
			myPlayerData.SetPlayerHotSpot((int)animationHotSpots[i], tempBlockType);

			// Update the player visuals.
			SetAnimationHotSpot(animationHotSpots[i], tempBlockType);

			// Update the connected clients.
			OutgoingMessages.SendWearableChange((int)animationHotSpots[i], tempBlockType);
		}
		
		if(ConfigData.IsBlockSkinColorIndexOverriding(ConfigData.GetBlockSkinColorIndex(originalBlockType)) &&
		   myPlayerData.skinColorIndex == ConfigData.GetBlockSkinColorIndex(originalBlockType))
		{
			ChangeSkinColor(ConfigData.defaultSkinColorIndex);
		}
		
		if(playAudio)
		{
			ControllerHelper.audioManager.PlaySFX(
				AudioManager.SoundType.ChangeWearable,
				isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(myTransform));
		}
	}
	
	public void ChangeWeaponRemote(AnimationHotSpots animationHotSpot, World.BlockType blockType)
	{
		// We don't really need the World.BlockType for the database since we can get it from
		// Items.cs from the animation hotspot value but I want to set up a simpler and safer way
		// for future expansion. One possibility is 'Default Wearables' like the pants you get
		// when you are level '1' and that way you always have something to wear when you take off
		// another clothing item. As of right now if we removed the white clothing block from a rotated
		// world then if you take off your parachute there is nothing to wear for that slot.
		
		myPlayerData.SetPlayerHotSpot((int)animationHotSpot, blockType);


		playerTopArmAnimator.effectAnimator.bullets.SetBullet(GetTopArmBlockType());

		SetAnimationHotSpot(animationHotSpot, GetTopArmBlockType());
		
		ControllerHelper.audioManager.PlaySFX(
			AudioManager.SoundType.ChangeWearable,
			isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(myTransform));
	}
	
	// Note: Use this most of the time if you want full updating through the network and database.
	public World.BlockType ChangeWeapon(World.BlockType blockType)
	{
		World.BlockType takenOffWeapon = myPlayerData.GetPlayerHotSpot((int)AnimationHotSpots.TopArmItem);
		
		// We need to do this in two separate steps since when we do the networking
		// we need to clear the gameobject reference in between so it doesn't keep
		// sending the network updates. Better if we set up a proper GC style
		// reference counting.
		
		myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, blockType);	

		OutgoingMessages.SendWeaponChange((int)AnimationHotSpots.TopArmItem, blockType);


		playerTopArmAnimator.effectAnimator.bullets.SetBullet(GetTopArmBlockType());

		SetAnimationHotSpot(AnimationHotSpots.TopArmItem, GetTopArmBlockType());
		
		ControllerHelper.audioManager.PlaySFX(
			AudioManager.SoundType.ChangeWearable,
			isLocalPlayer ? 0f : Functions.GetDistanceFromLocalPlayer(myTransform));

		return takenOffWeapon;
	}

	public void ChangeWeaponFromDebugButton_DEMO_NOT_FOR_FINAL()
	{
		switch (GetTopArmBlockType())
		{
			case World.BlockType.None:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponClaymore);
				break;
			case World.BlockType.WeaponClaymore:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponExecutionerAxe);
				break;
			case World.BlockType.WeaponExecutionerAxe:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponKatana);
				break;
			case World.BlockType.WeaponKatana:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponPickAxe);
				break;
			case World.BlockType.WeaponPickAxe:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponPitchFork);
				break;
			case World.BlockType.WeaponPitchFork:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponShortSword);
				break;
			case World.BlockType.WeaponShortSword:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponSpartanSword);
				break;
			case World.BlockType.WeaponSpartanSword:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponWalkingCane);
				break;
			case World.BlockType.WeaponWalkingCane:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponBeretta);
				break;
			case World.BlockType.WeaponBeretta:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponRevolver);
				break;
			case World.BlockType.WeaponRevolver:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.WeaponAK47);
				break;
			case World.BlockType.WeaponAK47:
				myPlayerData.SetPlayerHotSpot((int)AnimationHotSpots.TopArmItem, World.BlockType.None);
				break;
			default:
				break;
		}

		playerTopArmAnimator.effectAnimator.bullets.SetBullet(GetTopArmBlockType());

		SetAnimationHotSpot(AnimationHotSpots.TopArmItem, GetTopArmBlockType());
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ChangeWearable, 0.0f);
	}

	public void ChangeFace_DEMO_NOT_FOR_FINAL()
	{
		faceHelper_TODO_REMOVE++;
		if(faceHelper_TODO_REMOVE >= ConfigData.faceAnimations.Length)
		{
			faceHelper_TODO_REMOVE = 0;
		}
		DoFaceExpression(faceHelper_TODO_REMOVE);
	}

	public void ChangeGender_DEMO_NOT_FOR_FINAL()
	{
		if (myPlayerData.gender == PlayerData.Gender.Male)
		{
			myPlayerData.gender = PlayerData.Gender.Female;
		}
		else
		{
			myPlayerData.gender = PlayerData.Gender.Male;
		}
		
		SetGender();
	}

	public void ChangeBodyExpression_DEMO_NOT_FOR_FINAL()
	{
		bodyExpressionHelper_TODO_REMOVE++;
		if (bodyExpressionHelper_TODO_REMOVE >= ConfigData.bodyExpressions.Length)
		{
			bodyExpressionHelper_TODO_REMOVE = 0;
		}
		DoBodyExpression(bodyExpressionHelper_TODO_REMOVE);
	}
}
