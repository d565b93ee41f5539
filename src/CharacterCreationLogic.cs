/*
 * Sets up the character creation scene: it makes sure a loading screen exists, records the active
 * scene name, and enables the camera's audio listener and the event system unless that scene is
 * TitleScreen. On Start it initialises the creation menu on the Canvas at screen size, starts menu
 * music if an audio manager exists, and builds two off-screen player previews from a prefab, one
 * per gender, handing each to the menu's male or female image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CharacterCreationLogic : MonoBehaviour
{
    public GameObject loadingScreenPrefab;
    public GameObject playerRenderingForUIPrefab;
    public CharacterCreationUI characterCreationMenu;

    private GenericStorage characterCreationGenericStorage;
    private PlayerRenderingForUI[] playerRenderingForUI = new PlayerRenderingForUI[2];
    static string previousSceneName;

    void Awake()
    {
        // GenericSpriteStorage is optional; without it the field stays null.
        if (GameObject.Find("GenericSpriteStorage") != null)
        {
            characterCreationGenericStorage = GameObject.Find("GenericSpriteStorage").GetComponent<GenericStorage>();
        }

        if (LoadingScreenController.GetInstance() == null)
        {
            // Only created when no loading screen exists; DontDestroyOnLoad keeps it across scene
            // loads, and it starts hidden.
            GameObject g = Instantiate(loadingScreenPrefab);
            DontDestroyOnLoad(g);
            LoadingScreenController.HideLoading();
        }

        // Read in Awake, so GetPreviousSceneName returns the scene active when this object woke;
        // the field is static and shared.
        previousSceneName = SceneManager.GetActiveScene().name;
        if (!previousSceneName.Equals("TitleScreen"))
        {
            if (GameObject.Find("CharacterCreaterMainCamera") != null && GameObject.Find("CharacterCreaterMainCamera").GetComponent<AudioListener>() != null)
            {
                GameObject.Find("CharacterCreaterMainCamera").GetComponent<AudioListener>().enabled = true;
            }
            if (GameObject.Find("EventSystem") != null && GameObject.Find("EventSystem").GetComponent<EventSystem>() != null)
            {
                GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        characterCreationMenu.Init(GameObject.Find("Canvas").transform, Screen.width, Screen.height);

        if (ControllerHelper.audioManager != null)
        {
            ControllerHelper.audioManager.PlayMainMenuMusic();
        }
        DoPlayerRenderingForUI();
    }

    public static string GetPreviousSceneName()
    {
        return previousSceneName;
    }

    void DoPlayerRenderingForUI()
    {
        int femaleGenderValue = 1;

        // Previews sit away from the visible area; the -= adds 500 per axis, so the first is at
        // (-1000, -1000) and the second at (-500, -500).
        Vector3 screenPosition = new Vector3(-1000, -1000, 0);
        for (int i = 0; i < playerRenderingForUI.Length; i++)
        {
            if (playerRenderingForUI[i] == null)
            {
                playerRenderingForUI[i] = CreatePlayerRenderingForUI(screenPosition);
                screenPosition -= new Vector3(-500, -500, 0);
            }
            // Checked again because CreatePlayerRenderingForUI returns null when the prefab or its
            // component is missing.
            if (playerRenderingForUI[i] != null)
            {
                // Index 1 is female and index 0 male; the same index is cast to PlayerData.Gender
                // for the fixed gear.
                if (i == femaleGenderValue)
                {
                    playerRenderingForUI[i].image = characterCreationMenu.femalePlayerImage;
                    playerRenderingForUI[i].ActivateFixedGear((PlayerData.Gender)i);
                    characterCreationMenu.SetFemalePlayerSprite(playerRenderingForUI[i]);
                }
                else
                {
                    playerRenderingForUI[i].image = characterCreationMenu.malePlayerImage;
                    playerRenderingForUI[i].ActivateFixedGear((PlayerData.Gender)i);
                    characterCreationMenu.SetMalePlayerSprite(playerRenderingForUI[i]);
                }



            }
        }
    }

    PlayerRenderingForUI CreatePlayerRenderingForUI(Vector3? position = null)
    {
        PlayerRenderingForUI newPlayerForUI = null;

        if (playerRenderingForUIPrefab != null)
        {
            // Without a given position, the prefab's own position is used
            GameObject newPlayerForUIGameObject = Instantiate(playerRenderingForUIPrefab, position ?? playerRenderingForUIPrefab.transform.position, Quaternion.identity);
            if (newPlayerForUIGameObject != null)
            {
                newPlayerForUI = newPlayerForUIGameObject.GetComponentInChildren<PlayerRenderingForUI>();

                if (newPlayerForUI != null)
                {
                    // Called right after instantiation so the preview is set up before
                    // DoPlayerRenderingForUI gives it an image.
                    newPlayerForUI.MyStart();
                }
            }

        }

        return newPlayerForUI;
    }
}
