/*
 * Picks which enemy a player's strike lands on and passes per-enemy commands (hit effects,
 * animations, flips, timer resets) through the world controller's dictionary of enemy behaviours
 * keyed by enemy id. A touch strike takes the nearest hittable enemy within one map cell of the
 * touched cell and within the configured touch distances. A button strike takes the hittable enemy
 * on the target cell that is closest to the hitter in the facing direction. When an enemy is
 * chosen, its hit effect plays locally and a hit message with its id goes to the server. Most
 * per-id commands act only when the stored AI base reports the same id as its key, and otherwise
 * do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIEnemies
{
	/// <summary>
	/// Best candidate and its centre x for HitAIEnemyByButton. They are cleared at the start of
	/// each call and keep their last values after it returns.
	/// </summary>
	private static AIEnemyMonoBehaviourBase hitAIEnemyByButtonAIMonoBehaviour = null;
	private static float hitAIEnemyByButtonAIEnemyPositionX;
	private static float tempHitAIEnemyByButtonAIEnemyPositionX;
	/// <summary>
	/// Best candidate for the touch search. A distance of -1 means no candidate has been accepted
	/// yet.
	/// </summary>
	private static AIEnemyMonoBehaviourBase nearEnoughtAIEnemyMonoBehaviour;
	private static float nearEnoughtAIEnemyDistance;
	private static float tempNearEnoughtAIEnemyDistance;
	private static Vector3 tempNearEnoughtAIEnemyCenterPoint;
	private static BasicTypes.Vector2i tempNearEnoughAIEnemyMapPoint;

	public AIEnemies() 
	{

	}


	/// <summary>
	/// Returns true only when the id is in the dictionary, its AI base exists and reports that same
	/// id, its hurt model is not Immortal and it is alive. Any missing piece gives false.
	/// </summary>
	private static bool CanPlayerHitAIEnemy(int  aiEnemyID)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID) &&
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase() != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetID() == aiEnemyID) 
		{
			//can hit only if it is not immortal, and it is alive
			if (ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetCurrentAIHurtModelType() != AIHurtModelType.Immortal) 
			{
				if (ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().IsAlive())
				{
					
					return true;
				}

				return false;
			}

			return false;

		}

		return false;
	}

	/// <summary>
	/// Runs the touch search with isHitting set, so only enemies that can be hurt are picked. The
	/// hit effect plays locally before the message is sent. The message carries the touched map
	/// point, not the enemy's own cell.
	/// </summary>
	public static bool HitAIEnemy(float timeToWait, Vector3 touchPoint, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType)
	{
		AIEnemyMonoBehaviourBase aiEnemyMonoBehaviourBase = GetNearEnoughtAIEnemyFromTouchPosition (touchPoint, mapPoint, true);
		
		if(aiEnemyMonoBehaviourBase != null)
		{
			aiEnemyMonoBehaviourBase.DoTakeHitEffect(topArmBlockType);
			OutgoingMessages.SendHitAIEnemyMessage(mapPoint, aiEnemyMonoBehaviourBase.GetAIBase().GetID());
			return(true);
		}
		return(false);

	}

	/// <summary>
	/// Handles two cases: the hitter standing on the target cell, or the target cell being another
	/// cell. Example on the same cell: the hitter is at x 5.0 facing right, and enemies are at 4.8,
	/// 5.3 and 5.6. Only 5.3 and 5.6 lie to the right, and 5.3 wins because it is the smallest x.
	/// </summary>
	public static bool HitAIEnemyByButton(float timeToWait, Player.Direction direction, Vector3 hitterPoint, Vector3 touchPoint, BasicTypes.Vector2i hitterMapPoint, BasicTypes.Vector2i mapPoint, World.BlockType topArmBlockType)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours == null) 
		{
			return false;
		}
		hitAIEnemyByButtonAIMonoBehaviour = null;
		hitAIEnemyByButtonAIEnemyPositionX = 0.0f;
		tempHitAIEnemyByButtonAIEnemyPositionX = 0.0f;



		if(hitterMapPoint == mapPoint)
		{
			IEnumerator<KeyValuePair<int, AIEnemyMonoBehaviourBase>> enumerator = ControllerHelper.worldController.aiEnemyMonoBehaviours.GetEnumerator();
			
			if (enumerator != null)
			{
				while (enumerator.MoveNext())
				{
					if(enumerator.Current.Value.GetCurrentRealMapPoint() == mapPoint)
					{
						
						//this can be hit
						
						if(enumerator.Current.Value.GetAIBase()!=null)
						{
							// Enemies are compared by the x of their centre point, not by their
							// map cell.
							tempHitAIEnemyByButtonAIEnemyPositionX = enumerator.Current.Value.GetAIEnemyCenterPoint().x;
							
							
							
							if(direction == Player.Direction.Right)
							{
								//if he is righter than hitter
								if(tempHitAIEnemyByButtonAIEnemyPositionX > hitterPoint.x)
								{
									if(hitAIEnemyByButtonAIMonoBehaviour == null)
									{
										// Hittability is checked only when a candidate would
										// replace the current best. An unhittable enemy is
										// therefore never stored and cannot block a farther enemy
										// that can be hit.
										if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
										{
											hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
											hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
										}
									}
									else
									{
										//check if this is more near to hitter than previously saved
										if(tempHitAIEnemyByButtonAIEnemyPositionX < hitAIEnemyByButtonAIEnemyPositionX)
										{
											if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
											{
												hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
												hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
											}
										}
									}
								}
							}
							else
							{
								//if he is lefter than hitter
								if(tempHitAIEnemyByButtonAIEnemyPositionX < hitterPoint.x)
								{
									if(hitAIEnemyByButtonAIMonoBehaviour == null)
									{
										if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
										{
											hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
											hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
										}
									}
									else
									{
										//check if this is more near to hitter than previously saved
										if(tempHitAIEnemyByButtonAIEnemyPositionX > hitAIEnemyByButtonAIEnemyPositionX)
										{
											if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
											{
												hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
												hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
											}
										}
									}
								}
							}
						}


						
					}
				}
			}
		}
		else
		{
			// On another cell there is no side test against the hitter's x. Facing right still
			// prefers the smallest x on the cell, and facing left prefers the largest.
			IEnumerator<KeyValuePair<int, AIEnemyMonoBehaviourBase>> enumerator = ControllerHelper.worldController.aiEnemyMonoBehaviours.GetEnumerator();
			
			if (enumerator != null)
			{
				while (enumerator.MoveNext())
				{
					if(enumerator.Current.Value.GetCurrentRealMapPoint() == mapPoint)
					{
						
						if(enumerator.Current.Value.GetAIBase()!=null)
						{
							tempHitAIEnemyByButtonAIEnemyPositionX = enumerator.Current.Value.GetAIEnemyCenterPoint().x;



							
							//this can be hit
							if(direction == Player.Direction.Right)
							{
								//choose if the distance is smaller
								//this case the hitter is unpropably standing next on enemy on the right
								if(hitAIEnemyByButtonAIMonoBehaviour == null)
								{
									if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
									{
										hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
										hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
									}
								}
								else
								{
									//check if this is more near to hitter than previously saved
									if(tempHitAIEnemyByButtonAIEnemyPositionX < hitAIEnemyByButtonAIEnemyPositionX)
									{
										if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
										{
											hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
											hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
										}
									}
								}
							}
							else
							{
								//choose if the distance is smaller
								//this case the hitter is unpropably standing next on enemy on the left
								if(hitAIEnemyByButtonAIMonoBehaviour == null)
								{
									if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
									{
										hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
										hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
									}
								}
								else
								{
									//check if this is more near to hitter than previously saved
									if(tempHitAIEnemyByButtonAIEnemyPositionX > hitAIEnemyByButtonAIEnemyPositionX)
									{
										if(CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
										{
											hitAIEnemyByButtonAIEnemyPositionX = tempHitAIEnemyByButtonAIEnemyPositionX;
											hitAIEnemyByButtonAIMonoBehaviour = enumerator.Current.Value;
										}
									}
								}
							}
						}
						

					}
				}
			}

		}

		// Reports the target cell mapPoint, as the touch path does, together with the chosen
		// enemy's id.
		if(hitAIEnemyByButtonAIMonoBehaviour != null)
		{
			hitAIEnemyByButtonAIMonoBehaviour.DoTakeHitEffect(topArmBlockType);
			OutgoingMessages.SendHitAIEnemyMessage(mapPoint, hitAIEnemyByButtonAIMonoBehaviour.GetAIBase().GetID());
			return(true);
		}
		return(false);


		
	}

	/// <summary>
	/// Applies a hit received for this enemy id. Unlike the local strike paths, it does not check
	/// that the enemy is alive or mortal, and it ignores ids that fail the lookup.
	/// </summary>
	public static void DoGotHitFromPlayer(int  aiEnemyID, World.BlockType topArmBlockType)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID) &&
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase() != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetID() == aiEnemyID) 
		{
			ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GotHitFromPlayer(topArmBlockType);
		}
	}


	/// <summary>
	/// Looks only at enemies whose real map point lies in the 3×3 block of cells centred on
	/// mapPoint. A candidate must be within playerMaxTouchDistance in the x-y plane and within
	/// playerMaxTouchXAxelDistance on x. Among those, the smallest distance wins.
	/// </summary>
	private static AIEnemyMonoBehaviourBase GetNearEnoughtAIEnemyFromTouchPosition(Vector3 touchPoint, BasicTypes.Vector2i mapPoint, bool isHitting)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours == null) 
		{
			return null;
		}
		nearEnoughtAIEnemyMonoBehaviour = null;
		nearEnoughtAIEnemyDistance = -1.0f;
		tempNearEnoughtAIEnemyDistance = 0.0f;
		IEnumerator<KeyValuePair<int, AIEnemyMonoBehaviourBase>> enumerator = ControllerHelper.worldController.aiEnemyMonoBehaviours.GetEnumerator();

		if (enumerator != null)
		{
			while (enumerator.MoveNext())
			{
				//check that the enemy is even near the touch position
				tempNearEnoughAIEnemyMapPoint = enumerator.Current.Value.GetCurrentRealMapPoint();

				if(enumerator.Current.Value.GetAIBase() != null && tempNearEnoughAIEnemyMapPoint.x >= mapPoint.x - 1 && 
				   tempNearEnoughAIEnemyMapPoint.x <= mapPoint.x + 1 && 
				   tempNearEnoughAIEnemyMapPoint.y >= mapPoint.y - 1 && 
				   tempNearEnoughAIEnemyMapPoint.y <= mapPoint.y + 1)
				{
					//save the enemy's info
					tempNearEnoughtAIEnemyCenterPoint = enumerator.Current.Value.GetAIEnemyCenterPoint();

					//center a little up from center because of how the kill collider is positioned
					tempNearEnoughtAIEnemyCenterPoint.y += 0.02f;


					// touchPoint is a struct copy, so matching its z to the enemy's only affects
					// this search. It keeps depth out of the distance.
					touchPoint.z = tempNearEnoughtAIEnemyCenterPoint.z;

					
					tempNearEnoughtAIEnemyDistance = Vector3.Distance(tempNearEnoughtAIEnemyCenterPoint, touchPoint);
						
					// Range limits are tested only for a candidate that is nearer than the current
					// best, or when there is no best yet.
					if(nearEnoughtAIEnemyDistance == -1.0f || tempNearEnoughtAIEnemyDistance < nearEnoughtAIEnemyDistance)
					{
						if(tempNearEnoughtAIEnemyDistance <= ConfigData.playerMaxTouchDistance  && 
						   Mathf.Abs (tempNearEnoughtAIEnemyCenterPoint.x - touchPoint.x) <= ConfigData.playerMaxTouchXAxelDistance)
						{
							//if trying to hit, lets try to hit which is even alive and not immortal
							if(isHitting)
							{
								// Skipping with continue leaves the current best untouched, so a
								// nearer enemy that cannot be hit never replaces a farther one
								// that can.
								if(!CanPlayerHitAIEnemy(enumerator.Current.Value.GetAIBase().GetID()))
								{
									continue;
								}
							}

							nearEnoughtAIEnemyDistance = tempNearEnoughtAIEnemyDistance;
							nearEnoughtAIEnemyMonoBehaviour = enumerator.Current.Value;
						}
					}

					
				}
				
			}
			
		}

		return(nearEnoughtAIEnemyMonoBehaviour);
	}


	/// <summary>
	/// Returns -1 when nothing is near enough. Because isHitting is false, the id may belong to a
	/// dead or immortal enemy.
	/// </summary>
	public static int GetNearEnoughAIEnemyIdFromTouchPosition(Vector3 touchPoint, BasicTypes.Vector2i mapPoint)
	{	
		AIEnemyMonoBehaviourBase aiEnemyMonoBehaviourBase = GetNearEnoughtAIEnemyFromTouchPosition (touchPoint, mapPoint, false);

		if(aiEnemyMonoBehaviourBase != null && aiEnemyMonoBehaviourBase.GetAIBase() != null)
		{
			return(aiEnemyMonoBehaviourBase.GetAIBase().GetID());
		}


		return -1;
	}

	/// <summary>
	/// Returns Vector3.zero when the dictionary is missing, the id is absent, or the stored id
	/// differs from the key.
	/// </summary>
	public static Vector3 GetAIEnemyWorldPosition(int aiEnemyID)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours == null) 
		{
			return(Vector3.zero);
		}
		if(ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID) &&
		   ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase() != null &&
		   ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetID() == aiEnemyID)
		{
			return(ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetCurrentPosition());
		}

		return(Vector3.zero);
	}


	/// <summary>
	/// Matches any entry whose real map point equals mapPoint, whether or not it is alive or has an
	/// AI base.
	/// </summary>
	public static bool CheckIfAnyAIEnemyIsAtMapPoint(BasicTypes.Vector2i mapPoint)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours == null) 
		{
			return false;
		}

		IEnumerator<KeyValuePair<int, AIEnemyMonoBehaviourBase>> enumerator = ControllerHelper.worldController.aiEnemyMonoBehaviours.GetEnumerator();
		
		if (enumerator != null)
		{
			while (enumerator.MoveNext())
			{
				if(enumerator.Current.Value.GetCurrentRealMapPoint() == mapPoint)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order that has an AI base, or -1.
	/// Dictionary order is not defined, so with several enemies on a cell the choice is not fixed.
	/// </summary>
	public static int GetFirstAIEnemyIdAtMapPoint(BasicTypes.Vector2i mapPoint)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours == null) 
		{
			return -1;
		}

		IEnumerator<KeyValuePair<int, AIEnemyMonoBehaviourBase>> enumerator = ControllerHelper.worldController.aiEnemyMonoBehaviours.GetEnumerator();
		
		if (enumerator != null)
		{
			while (enumerator.MoveNext())
			{
				if(enumerator.Current.Value.GetCurrentRealMapPoint() == mapPoint)
				{
					if(enumerator.Current.Value.GetAIBase() != null)
					{
						return(enumerator.Current.Value.GetAIBase().GetID());
					}
				}
			}
		}
		

		return -1;
	}

	/// <summary>
	/// For Dying, the sound plays first, scaled by distance from the local player. The enemy then
	/// either runs its dying animation or is destroyed at once when it has no such animation or
	/// ShouldDestroyWithoutDyingAnimation says so. Any other animation is ignored while Dying is
	/// current, so death is never interrupted.
	/// </summary>
	public static void PlayAnimation(int  aiEnemyID, AIEnemyAnimationAnimationNames animation)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID) &&
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase() != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetID() == aiEnemyID) 
		{

			//if this is the dying, check if need to play dying animation or remove this enemy
			if(animation == AIEnemyAnimationAnimationNames.Dying)
			{
				//play dying sound
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyDying, ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetEnemyType(), Functions.GetDistanceFromLocalPlayer(ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].transform.position));

				if(ControllerHelper.genericStorage.DoesAIEnemyHaveAnimation(ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetEnemyType(), animation) && !ShouldDestroyWithoutDyingAnimation(ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase()))
				{
					ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].PlayAnimation(animation);
				}
				else
				{
					ControllerHelper.worldController.DestroyAIEnemy(aiEnemyID);
				}
			}
			else
			{
				//prefor dying over walk and idle
				//if already dying, then do not interrupt dying animation
				if(ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetCurrentAnimation() != AIEnemyAnimationAnimationNames.Dying)
				{
					ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].PlayAnimation(animation);
				}
			}
		}
	}

	/// <summary>
	/// Returns None for an unknown id. Unlike the other lookups, it does not compare the stored id
	/// with the key.
	/// </summary>
	public static AIEnemyAnimationAnimationNames GetCurrentAnimation(int aiEnemyID)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID)) 
		{
			return (ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetCurrentAnimation());
		} 
		
		return AIEnemyAnimationAnimationNames.None;
	}

	/// <summary>
	/// True when there is no AI base, or when projectile data exists and reports IsWaiting.
	/// Otherwise false, so the dying animation plays.
	/// </summary>
	private static bool ShouldDestroyWithoutDyingAnimation(AIBase aiBase)
	{
		if(aiBase != null)
		{
			//if this is even alive with no waiting projectiles
			if(aiBase.GetProjectileData() != null)
			{
				if(aiBase.GetProjectileData().IsWaiting())
				{
					return(true);
				}
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns the enemy to face right, but only for an id that passes the dictionary and id check.
	/// </summary>
	public static void FlipAIEnemyRight(int aiEnemyID)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID) &&
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase() != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetID() == aiEnemyID) {
			ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].FlipToRight();
		}
	}

	/// <summary>
	/// Mirror of FlipAIEnemyRight, turning the enemy to face left under the same checks.
	/// </summary>
	public static void FlipAIEnemyLeft(int aiEnemyID)
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours.ContainsKey(aiEnemyID) &&
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase() != null && 
		    ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].GetAIBase().GetID() == aiEnemyID) {
			ControllerHelper.worldController.aiEnemyMonoBehaviours[aiEnemyID].FlipToLeft();
		}
	}

	/// <summary>
	/// Resets the touch-damage timers of every non-null enemy in the dictionary.
	/// </summary>
	public static void ResetDoTouchDamageByTimers()
	{
		if (ControllerHelper.worldController.aiEnemyMonoBehaviours != null) 
		{
			IEnumerator<KeyValuePair<int, AIEnemyMonoBehaviourBase>> enumerator = ControllerHelper.worldController.aiEnemyMonoBehaviours.GetEnumerator();
					
			if (enumerator != null)
			{
				while (enumerator.MoveNext())
				{
					if(enumerator.Current.Value != null)
					{
						enumerator.Current.Value.ResetTouchDamageTimeCounters();
						
					}
				}
			}
			
		}
	}
}
