/*
 * Runs a confirmation popup for a paid mass chat message and grants a one-time submit permission
 * to a waiting ChatUI. A chat UI registers through WaitForPermission. The send button checks the
 * gem count against a fixed cost and whether the network client still holds a global-message-sent
 * handler. If both pass, it grants the permission and calls the chat's TextFieldEndEdit;
 * HasPermissionToSubmit then consumes the permission. The permission state is static, shared
 * across instances and reset by SetupMenu. Show and hide tween the scale over 0.25 seconds.
 */
using System;
using System.Collections;

using Kernys.Bson;

using Prime31.ZestKit;

using TMPro;

using UnityEngine;

public class MassMessagePopupUI : BaseMenuUI
{
    private static readonly Vector3         hiddenScale         = globalHiddenScaleVector3;
    private static Vector3                  visibleScale        = Vector3.one;
    private static float                    scaleFactor         = 1.0f;
    private ITween<Vector3>                 massMessagePopupUITween;

    /// <summary>
    /// Static handshake state. WaitForPermission sets chatRef, MassMessageSendClicked sets the
    /// flag, and HasPermissionToSubmit clears both.
    /// </summary>
    private static bool                     hasPermissionToSubmit = false;
    private static ChatUI                   chatRef = null;        
    private static string                   playerID;
    private const int                       messageCost = 1000;
    /// <summary>
    /// Static and never assigned in this class.
    /// </summary>
    private static PopupEvent               aft;

    protected override void FindOwnComponents()
    {
    }

    /// <summary>
    /// Resets the handshake so no earlier permission or chat reference carries over, and starts the
    /// popup at the hidden scale.
    /// </summary>
    protected override void SetupMenu( int width, int height )
    {
        hasPermissionToSubmit = false;
        chatRef = null;
        scaleFactor = globalScaleFactor;
        visibleScale = new Vector3( scaleFactor, scaleFactor, 1.0f );
        transform.localScale = hiddenScale;
    }


    public override void DoVisualRefresh()
    {
        
    }

    protected override IEnumerator DoHideAnimation( bool doInstant = false )
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = delegate( ITween<Vector3> tween )
        {
            MassMessagePopupUI UI = (MassMessagePopupUI)tween.context;
            UI.HideCompleted();
        };

        MassMessagePopupUIAnimation( hiddenScale, MenuTweenState.Hidden, false, doAfterTween );
    }

    protected override IEnumerator DoShowAnimation( bool doInstant = false )
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = delegate( ITween<Vector3> tween )
        {
            MassMessagePopupUI UI = (MassMessagePopupUI)tween.context;
            UI.ShowCompleted();
        };

        MassMessagePopupUIAnimation( visibleScale, MenuTweenState.Visible, false, doAfterTween );
    }

    /// <summary>
    /// The forced branch snaps the scale without calling doAfterTween. Both callers in this class
    /// pass false, so they always take the tweened branch.
    /// </summary>
    private void MassMessagePopupUIAnimation( Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween )
    {
        if ( forced )
        {
            // Force state and scale to new values
            tweenState = newState;

            if ( massMessagePopupUITween != null )
            {
                massMessagePopupUITween.stop( true );
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            // Start tween
            tweenState = MenuTweenState.Tweening;
            massMessagePopupUITween = transform.ZKlocalScaleTo( newLocalScale, 0.25f ).
                                                      setContext( this ).setCompletionHandler( doAfterTween );
            massMessagePopupUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        this.gameObject.SetActive( false );
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }
    /// <summary>
    /// Responds only when this popup is the topmost menu, so a back press meant for a menu above it
    /// is ignored.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if(ControllerHelper.rootUI.GetTopMostMenuItem() != typeof(MassMessagePopupUI))
        {
            return;
        }

        MassMessageCancelClicked();
    }

    public void MassMessageCancelClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        
        ControllerHelper.rootUI.OnOrOffMenu( typeof( MassMessagePopupUI ) );
    }

    /// <summary>
    /// The permission is set before chatRef.TextFieldEndEdit runs, so it is already granted during
    /// that call. This needs WaitForPermission to have registered a chat UI, and the send only
    /// proceeds when the player has at least 1000 gems and no sent-message handler is pending.
    /// </summary>
    public void MassMessageSendClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        bool canAfford = StaticPlayer.playerData.gems >= messageCost;
        bool isOnCooldown = ControllerHelper.networkClient.actionGlobalMessageSent != null;

        if(canAfford && !isOnCooldown)
        {
            ControllerHelper.rootUI.OnOrOffMenu( typeof( MassMessagePopupUI ) );
            hasPermissionToSubmit = true;
            chatRef.TextFieldEndEdit();
        }
        else
        {
            // When both checks fail, the gems message takes priority over the cooldown message. In
            // either case this popup is swapped for PopupUI and the permission is revoked.
            if (!canAfford)
            {
                PopupUI.SetPopupValue(PopupMode.TwoActions, TextManager.GetText("Not enough gems!"),
                    TextManager.GetText("Enter shop to buy more gems."),
                    TextManager.GetText("Enter shop"),
                    TextManager.GetText("Cancel"),
                    new PopupEvent(() => {
                        ControllerHelper.audioManager.PlayButtonClick();
                        ControllerHelper.rootUI.SwapToMenu(typeof(PopupUI), typeof(MainMenuShop));
                        MainMenuShop shop = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
                        if (shop)
                        {
                            MainMenuShopLogic shopLogic = shop.GetComponent<MainMenuShopLogic>();
                            shopLogic.LoadCategory(1);
                        }
                    }), null, 0);
            }
            else if(isOnCooldown)
            {
                PopupUI.SetPopupValue(PopupMode.ActionAndClose,
                    TextManager.GetText("Don't spam!"),
                    TextManager.GetText("You must wait before sending another message."),
                    TextManager.GetText("Close"),
                    "Cancel", null);
            }
            ControllerHelper.rootUI.SwapToMenu( typeof( MassMessagePopupUI ), typeof( PopupUI ), true );
            hasPermissionToSubmit = false;
        }
    }
    /// <summary>
    /// Consumes the permission. It returns true only when the permission is granted and a chat UI
    /// is registered, and it then clears both. A second call returns false until the next
    /// registration and successful send.
    /// </summary>
    internal static bool HasPermissionToSubmit()
    {
        if (hasPermissionToSubmit && chatRef != null)
        {
            chatRef = null;
            hasPermissionToSubmit = false;
            return true;
        }

        return false;
    }
    /// <summary>
    /// Only records the chat UI; the permission is still granted only by MassMessageSendClicked.
    /// </summary>
    internal static void WaitForPermission(ChatUI chatUI)
    {
        chatRef = chatUI;
    }
}
