/*
 * Shows one facial expression as a button with its icon, a lock overlay, a background sprite for
 * its state and a notification badge. Setup must run first: it stores the expression id, reads the
 * required level from config and decides the lock. The getters then report what Setup found.
 * Clicks go to the OnFaceSelected callback, which receives the button itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpressionSettingsSelectButton : MonoBehaviour
{
	public enum BackgroundState
	{
		NOT_In_Belt,
		INBELT,
		Highlight
	}

	/// <summary>
	/// Invoked with this button on click; may be null.
	/// </summary>
	public Action<ExpressionSettingsSelectButton> OnFaceSelected;

	public Image expressionImage;

	public Image lockedImage;

	public Image backgroundObject;

	public Sprite notSelectedBackground;

	public Sprite highLightBackground;

	public Sprite normalBackground;

	public GameObject notifyImage;

	private int animName;

	/// <summary>
	/// Also written by SetLockState, so a later call overrides the lock that Setup computed.
	/// </summary>
	private bool isFaceLocked;

	private int expLevel;

	public void Notify()
	{
		notifyImage.SetActive(true);
	}

	public void HideNotify()
	{
		notifyImage.SetActive(false);
	}

	public void Setup(int animationName, BackgroundState state)
	{
		animName = animationName;
		base.transform.localScale = Vector3.one;
		// With no sprite storage, the icon and lock are skipped and only the background is set.
		if ((bool)ControllerHelper.uiSpriteStorage)
		{
			var facialExpressionList = ConfigData.GetFacialExpressionList();
			base.gameObject.name = "Expression_" + animationName;
			expressionImage.sprite = ControllerHelper.uiSpriteStorage.GetExpression((AnimationNames)animName);
			// An expression absent from config returns here, leaving the lock state and background
			// unchanged.
			if (!facialExpressionList.ContainsKey((AnimationNames)animName))
			{
				return;
			}
			expLevel = facialExpressionList[(AnimationNames)animName].experienceNeeded;
			// Moderators and admins see every expression unlocked.
			if (StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Moderator || StaticPlayer.playerData.playerAdminStatus == PlayerData.AdminStatus.AdminStatus_Admin)
			{
				isFaceLocked = false;
			}
			else
			{
				// Locked only when below the required level and not bought; e.g. level 4 against a
				// requirement of 10 stays locked unless bought, and level 10 or above is never
				// locked here.
				isFaceLocked = StaticPlayer.playerData.experienceLevel < expLevel;
				if (isFaceLocked)
				{
					isFaceLocked = !StaticPlayer.playerData.IsExpressionBought((AnimationNames)animName);
				}
			}
			SetLockState(isFaceLocked);
		}
		if (state == BackgroundState.Highlight)
		{
			backgroundObject.sprite = highLightBackground;
		}
		else if (state == BackgroundState.INBELT)
		{
			backgroundObject.sprite = normalBackground;
		}
		else
		{
			backgroundObject.sprite = notSelectedBackground;
		}
	}

	public int GetExperienceLevel()
	{
		return expLevel;
	}

	public void SetImageScale(Vector3 s)
	{
		expressionImage.transform.localScale = s;
	}

	public void SetLockState(bool isLocked = false)
	{
		// With no lock image nothing changes, including the stored lock flag.
		if (!(lockedImage == null))
		{
			isFaceLocked = isLocked;
			lockedImage.gameObject.SetActive(isLocked);
		}
	}

	public void ShowSelectionAnimation()
	{
		StartCoroutine(SelectAnimation());
	}

	private System.Collections.IEnumerator SelectAnimation()
	{
		WaitForSeconds wf = new WaitForSeconds(0.06f);
		// Five blinks of 0.12 seconds each, about 0.6 seconds in all, ending on the normal
		// background.
		for (int i = 0; i < 5; i++)
		{
			backgroundObject.sprite = highLightBackground;
			yield return wf;
			backgroundObject.sprite = normalBackground;
			yield return wf;
		}
	}

	public bool IsLocked()
	{
		return isFaceLocked;
	}

	public AnimationNames GetSelectedAnimation()
	{
		return (AnimationNames)animName;
	}

	public void HandleOnClick()
	{
		ControllerHelper.audioManager.PlayButtonClick();
		if (OnFaceSelected != null)
		{
			OnFaceSelected(this);
		}
		// The badge is cleared after the callback runs, on every click.
		HideNotify();
	}
}
