/*
 * Fills static references to scene objects so any script can reach the cameras, controllers,
 * sprite and animation stores, UI scripts and network client without searching the scene again.
 * Init looks each object up by tag or by name and takes one component from it. When an object is
 * absent from the current scene, its field keeps whatever value it held before, so callers must
 * check for null. The block sprite stores and the animation stores come back in arbitrary order
 * and are re-sorted by the two-digit suffix in their object names. The head-image renderer is not
 * looked up; it is handed in through its own setter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// All fields are static, so they are shared by every scene and change only when Init or the setter
/// writes them.
/// </summary>
public static class ControllerHelper
{
    public static JalvovikCamera jalvovikCamera;
    public static Camera backgroundCamera;
    public static EventSystem eventSystem;
    public static BackgroundController backgroundController;
    public static WorldController worldController;
    public static FreeSpaceController freeSpaceController;
    public static DarkController darkController;
    public static DamageController damageController;
    public static WaitingBlockController waitingBLockController;
    public static AudioManager audioManager;
    /// <summary>
    /// Index i holds the store whose object name contains the suffix for i + 1, so index 0 holds
    /// the _01 store. A slot stays null if no name matched.
    /// </summary>
    public static SpriteStorage[] blockSpriteStorages;
    public static GenericStorage genericStorage;
    /// <summary>
    /// Uses the same _NN ordering as blockSpriteStorages, applied to the names of the animation
    /// store objects.
    /// </summary>
    public static AnimationStorage[] animationStorages;
    public static UISpriteStorage uiSpriteStorage;
    public static ParticleManager particleManager;
    public static ShowWorldItemTextUI showWorldItemTextUI;
    public static TutorialBotMenuUI tutorialBotMenuUI;
    public static OffsetAnimator offsetAnimator;

    /// <summary>
    /// Stays null unless a main camera exists and has a parent, because jalvovikCamera is read from
    /// that parent.
    /// </summary>
    public static Camera mainCamera = null;
    public static RootUI rootUI;
    public static GameplayUI gameplayUI;
    public static WorldButtonsUI worldButtonsUI;
    public static NotificationController notificationController;
    public static NetworkClient networkClient;
    public static GameObject playerRenderTextureWrapper;
    public static PlayerRendering playerRendering;
    public static PlayerNamesManager playerNamesManager;
    public static CharacterRenderOrderController characterRenderOrderController;
    public static TeleportController teleportController;
    public static ChatUI chatUI;
    public static WearableAnimationStorage wearableAnimationStorage;

    public static SpriteStorage itempackCoverStorage;
    /// <summary>
    /// Only SetPlayerRenderingForHeadImage writes this field; Init never does.
    /// </summary>
    public static PlayerRenderingForHeadImage playerRenderingForHeadImage;

    /// <summary>
    /// Can be called more than once; each call repeats every lookup and overwrites each field whose
    /// object is found in the current scene.
    /// </summary>
    public static void Init()
    {
        // Camera.main returns the first enabled camera tagged MainCamera. The parent check keeps
        // GetComponent from running on a null transform.
        if (Camera.main != null && Camera.main.transform.parent != null)
        {
            mainCamera = Camera.main;
            jalvovikCamera = mainCamera.transform.parent.GetComponent<JalvovikCamera>();
        }
        
        // Background camera
        GameObject backgroundCameraObj = GameObject.FindGameObjectWithTag("BackgroundCamera");
        if (backgroundCameraObj != null)
        {
            backgroundCamera = backgroundCameraObj.GetComponent<Camera>();
        }

        // Event system
        if (GameObject.Find("EventSystem") != null)
        {
            // Right after the event system is found, its drag threshold is multiplied by dpiFactor
            // times 1.5 and truncated to an int. For example, a threshold of 10 with a dpiFactor
            // of 2 becomes 30.
            eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

            //DPI tinkering.
            eventSystem.pixelDragThreshold = (int)(eventSystem.pixelDragThreshold * BaseMenuUI.dpiFactor * 1.5f);
        }

        // Background
        GameObject backgroundObj = GameObject.FindGameObjectWithTag("Background");
        if (backgroundObj != null)
        {
            backgroundController = backgroundObj.GetComponent<BackgroundController>();
        }

        // World controller
        GameObject worldControllerObj = GameObject.FindGameObjectWithTag("WorldController");
        if (worldControllerObj != null)
        {
            worldController = worldControllerObj.GetComponent<WorldController>();
        }

        // Free space controller
        GameObject freeSpaceControllerObj = GameObject.FindGameObjectWithTag("FreeSpaceController");
        if (freeSpaceControllerObj != null)
        {
            freeSpaceController = freeSpaceControllerObj.GetComponent<FreeSpaceController>();
        }

        // Dark controller
        GameObject darkControllerObj = GameObject.FindGameObjectWithTag("DarkController");
        if (darkControllerObj != null)
        {
            darkController = darkControllerObj.GetComponent<DarkController>();
        }

        // Damage controller
        GameObject damageControllerObj = GameObject.FindGameObjectWithTag("DamageController");
        if (damageControllerObj != null)
        {
            damageController = damageControllerObj.GetComponent<DamageController>();
        }

        // Waiting-block controller
        GameObject waitingBlockObj = GameObject.FindGameObjectWithTag("WaitingBlockController");
        if (waitingBlockObj != null)
        {
            waitingBLockController = waitingBlockObj.GetComponent<WaitingBlockController>();
        }

        // Audio manager
        GameObject audioManagerObj = GameObject.FindGameObjectWithTag("AudioManager");
        if (audioManagerObj != null)
        {
            audioManager = audioManagerObj.GetComponent<AudioManager>();
        }

        // Find the block sprite storages and sort them in the correct order.
        GameObject[] spriteStorageObjectsBlocks = GameObject.FindGameObjectsWithTag("BlockSpriteStorage");
        // If no tagged objects exist, blockSpriteStorages keeps its previous value rather than
        // becoming empty.
        if (spriteStorageObjectsBlocks.Length > 0)
        {
            List<SpriteStorage> foundSpriteStorages = new List<SpriteStorage>();
            for (int i = 0; i < spriteStorageObjectsBlocks.Length; i++)
            {

                foundSpriteStorages.Add(spriteStorageObjectsBlocks[i].GetComponent<SpriteStorage>());
            }
            // The result has one slot per found object, so only the suffixes _01 up to the count
            // are searched. With three stores, the loop looks for _01, _02 and _03.
            blockSpriteStorages = new SpriteStorage[foundSpriteStorages.Count];

            for (int i = 0; i < blockSpriteStorages.Length; i++)
            {
                for (int j = 0; j < foundSpriteStorages.Count; j++)
                {
                    // The spritestorages that we find, are not in order, but all their GameObjects are named in the correct order:  "Blocks_01" "Blocks_02" ... 
                    string correctIdAsString = string.Empty;
                    // For i = 8 this gives _09, and for i = 9 it gives _10.
                    if (i < 9) correctIdAsString = "_0" + (i + 1); // We get an ID error if we don't pad a 0 in. So instead of searching for _1, we search for _01
                    else correctIdAsString = "_" + (i + 1);
                    // Contains is a substring test, and the break keeps the first matching store
                    // in found order.
                    bool foundRightSpriteStorage = foundSpriteStorages[j].name.Contains(correctIdAsString);
                    if (foundRightSpriteStorage)
                    {
                        blockSpriteStorages[i] = foundSpriteStorages[j];
                        break;
                    }
                }
            }
        }

        // Generic storage
        GameObject genericStorageObj = GameObject.FindGameObjectWithTag("GenericSpriteStorage");
        if (genericStorageObj != null)
        {
            genericStorage = genericStorageObj.GetComponent<GenericStorage>();
        }

        // Animation Storage
        GameObject[] animationObjects = GameObject.FindGameObjectsWithTag("AnimationStorage");
        // These are the same gather-then-order steps as for the block sprite stores, applied to
        // AnimationStorage components.
        if (animationObjects.Length > 0)
        {
            List<AnimationStorage> foundAnimationStorages = new List<AnimationStorage>();
            for (int i = 0; i < animationObjects.Length; i++)
            {

                foundAnimationStorages.Add(animationObjects[i].GetComponent<AnimationStorage>());
            }
            animationStorages = new AnimationStorage[foundAnimationStorages.Count];

            for (int i = 0; i < animationStorages.Length; i++)
            {
                for (int j = 0; j < foundAnimationStorages.Count; j++)
                {
                    // The storages that we find, are not in order, but all their GameObjects are named in the correct order:  "_01" "_02" ... 
                    string correctIdAsString = string.Empty;
                    if (i < 9) correctIdAsString = "_0" + (i + 1); // We get an ID error if we don't pad a 0 in. So instead of searching for _1, we search for _01
                    else correctIdAsString = "_" + (i + 1);
                    bool foundRightSpriteStorage = foundAnimationStorages[j].name.Contains(correctIdAsString);
                    if (foundRightSpriteStorage)
                    {
                        animationStorages[i] = foundAnimationStorages[j];
                        break;
                    }
                }
            }
        }

        // UI Sprite Storage
        GameObject uiSpriteStorageObj = GameObject.FindWithTag("UISpriteStorage");
        if (uiSpriteStorageObj != null)
        {
            uiSpriteStorage = uiSpriteStorageObj.GetComponent<UISpriteStorage>();
        }

        // Particle Manager
        GameObject particleManagerObj = GameObject.FindWithTag("ParticleManager");
        if (particleManagerObj != null)
        {
            particleManager = particleManagerObj.GetComponent<ParticleManager>();
        }

        // One UI-tagged object carries three UI scripts; each field becomes null if that component
        // is not on the object.
        GameObject UIScriptObj = GameObject.FindGameObjectWithTag("UIScript");
        if (UIScriptObj != null)
        {
            showWorldItemTextUI = UIScriptObj.GetComponent<ShowWorldItemTextUI>();
            worldButtonsUI = UIScriptObj.GetComponent<WorldButtonsUI>();
            tutorialBotMenuUI = UIScriptObj.GetComponent<TutorialBotMenuUI>();
        }

        // Get the root UI
        GameObject rootUIObj = GameObject.Find("CanvasUI");
        if (rootUIObj != null)
        {
            rootUI = rootUIObj.GetComponent<RootUI>();
        }

        // OffsetAnimator
        GameObject offsetAnimatorObj = GameObject.FindGameObjectWithTag("OffsetAnimator");
        if (offsetAnimatorObj != null)
        {
            offsetAnimator = offsetAnimatorObj.GetComponent<OffsetAnimator>();
        }

        // NotificationController
        GameObject notificationControllerObj = GameObject.FindGameObjectWithTag("NotificationController");
        if (notificationControllerObj != null)
        {
            notificationController = notificationControllerObj.GetComponent<NotificationController>();
        }

        // NetworkClient
        GameObject networkClientObj = GameObject.FindGameObjectWithTag("NetworkClient");
        if (networkClientObj != null)
        {
            networkClient = networkClientObj.GetComponent<NetworkClient>();
        }

        // PlayerRendering may sit on the tagged wrapper itself or on any of its children, since
        // GetComponentInChildren searches both.
        if(GameObject.FindGameObjectWithTag("PlayerRenderTextureWrapper") != null)
        { 
            GameObject tempPlayerRenderTextureWrapper = GameObject.FindGameObjectWithTag("PlayerRenderTextureWrapper");
            if (tempPlayerRenderTextureWrapper != null)
            {
                playerRenderTextureWrapper = tempPlayerRenderTextureWrapper;
                if(playerRenderTextureWrapper != null)
                { 
                    playerRendering = playerRenderTextureWrapper.GetComponentInChildren<PlayerRendering>();
                }
            }
        }

        // PlayerNamesManager
        GameObject playerNamesManagerObj = GameObject.FindGameObjectWithTag("PlayerNamesManager");
        if (playerNamesManagerObj != null)
        {
            playerNamesManager = playerNamesManagerObj.GetComponent<PlayerNamesManager>();
        }

        // CharacterRenderOrderController
        GameObject characterRenderOrderControllerObj = GameObject.FindGameObjectWithTag("CharacterRenderOrderController");
        if (characterRenderOrderControllerObj != null)
        {
            characterRenderOrderController = characterRenderOrderControllerObj.GetComponent<CharacterRenderOrderController>();
        }


        // TeleportController
        GameObject teleportControllerObj = GameObject.FindGameObjectWithTag("TeleportController");
        if (teleportControllerObj != null)
        {
            teleportController = teleportControllerObj.GetComponent<TeleportController>();
        }

        // Chat UI and the wearable animation store have no tag; they are found by their type
        ChatUI foundChatUI = Object.FindObjectOfType<ChatUI>();
        if (foundChatUI != null)
        {
            chatUI = foundChatUI;
        }

        WearableAnimationStorage foundWearableAnimationStorage = Object.FindObjectOfType<WearableAnimationStorage>();
        if (foundWearableAnimationStorage != null)
        {
            wearableAnimationStorage = foundWearableAnimationStorage;
        }

    }

    /// <summary>
    /// Lets the head-image renderer register itself. The last call wins, and passing null clears
    /// the reference.
    /// </summary>
    public static void SetPlayerRenderingForHeadImage(PlayerRenderingForHeadImage tempPlayerRenderingForHeadImage)
    {
        playerRenderingForHeadImage = tempPlayerRenderingForHeadImage;
    }
}
