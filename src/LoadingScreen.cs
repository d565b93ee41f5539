/*
 * Drives a loading overlay that shows either a full-screen background with an animation, or a
 * spinning ring over an optional black veil, beneath a label whose trailing dots cycle every
 * quarter second. LoadScene flags a scene load as pending and shows the overlay if it is inactive.
 * It then loads the scene asynchronously when system memory exceeds 512 MB, and synchronously
 * otherwise. During an async load with a world name set, AsyncLoad rewrites the label with the
 * load progress. The sceneLoaded handler and the end of AsyncLoad clear the pending flag.
 * LoadScene never hides the overlay; that takes a call to HideLoading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    private TextMeshProUGUI loadingText;

    private GameObject background;
    private GameObject blackVeil;
    private GameObject loadingAnimation;
    private GameObject loadingRing;
    private RectTransform itemGroup;

    private bool sceneIsLoading;
    private bool loading;

    private Coroutine ringCoroutine;
    private Coroutine textCoroutine;

    /// <summary>
    /// Degrees per second; the negative sign sets the spin direction.
    /// </summary>
    private const float rotationSpeed = -200f;

    private string currentText = string.Empty;
    private string nextWorldName = string.Empty;

    // Use this for initialization
    void Awake()
    {
        sceneIsLoading = false;
        loading = false;
        gameObject.name = "LoadingScreenCanvas";
        // These absolute paths begin with the name assigned just above, so the rename must come
        // first, and the child hierarchy must match the paths exactly.
        itemGroup = GameObject.Find("LoadingScreenCanvas/Loading Screen").GetComponent<RectTransform>();
        loadingText = GameObject.Find("LoadingScreenCanvas/Loading Screen/Label").GetComponent<TextMeshProUGUI>();
        background = GameObject.Find("LoadingScreenCanvas/Loading Screen/Background");
        blackVeil = GameObject.Find("LoadingScreenCanvas/Loading Screen/BlackVeil");
        loadingAnimation = GameObject.Find("LoadingScreenCanvas/Loading Screen/LoadingAnimation");
        loadingRing = GameObject.Find("LoadingScreenCanvas/Loading Screen/LoadingRing");

        // Clears the flag after any scene finishes loading, which also covers the synchronous
        // branch of LoadScene, where no coroutine runs.
        SceneManager.sceneLoaded += (a, b) =>
        {
            sceneIsLoading = false;
        } ;
    }

    public void LoadScene(string sceneName)
    {
        // A second request while a load is pending is logged and dropped, not queued.
        if (sceneIsLoading)
        {
            Debug.Log("ATTEMPTING MULTIPLE SCENE LOADS, DISCARDING LATEST");
        }
        else
        {
            sceneIsLoading = true;
            if (!gameObject.activeInHierarchy)
                ShowLoading("Loading", true);
            if(SystemInfo.systemMemorySize > 512)
                StartCoroutine(AsyncLoad(sceneName));
            else
                SceneManager.LoadScene(sceneName);
        }
    }

    IEnumerator AsyncLoad(string next)
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(next);
        while (!op.isDone)
        {
            if(nextWorldName != string.Empty)
            {
                // Unity reports async progress up to 0.9 until the scene activates, so dividing by
                // 0.9 maps it to 0–100; for example, progress 0.45 shows 50%.
                if(op.progress < 0.9f)
                    SetText("Loading world " + nextWorldName + ": " + (int)(op.progress/0.9f*100f) + "%");
                else
                    SetText("Entering world " + nextWorldName);
            }
            yield return null;
        }
        // Resetting the name stops a later load without a worldName from showing this world's
        // name.
        nextWorldName = string.Empty;
        sceneIsLoading = false;
    }

    public void ShowLoading(string text = "Loading", bool fullScreen = false, string worldName = "", float offsetY = 0f, bool showBlackVeil = true)
    {
        gameObject.SetActive(true);
        itemGroup.localPosition = new Vector3(itemGroup.localPosition.x, offsetY, 0);
        // The veil is a child of the moved group, so the opposite Y offset cancels the move; with
        // offsetY 100, the group sits at 100 and the veil at -100, leaving the veil where it was.
        blackVeil.transform.localPosition = new Vector3(itemGroup.localPosition.x, -offsetY, 0);

        // An empty worldName keeps any name set earlier rather than clearing it.
        if (worldName != string.Empty)
            nextWorldName = worldName;
        if (loadingText != null)
            currentText = text;
        
        loading = true;
        if (fullScreen)
        {
            background.SetActive(true);
            blackVeil.SetActive(false);
            loadingAnimation.SetActive(true);
            loadingRing.SetActive(false);
        }
        else
        {
            background.SetActive(false);
            if(showBlackVeil)
                blackVeil.SetActive(true);
            loadingAnimation.SetActive(false);
            loadingRing.SetActive(true);
            // The previous loop is stopped first so repeated calls don't stack several ring loops.
            if (ringCoroutine != null)
                StopCoroutine(ringCoroutine);
            ringCoroutine = StartCoroutine(AnimateLoadingRing());
        }
        loadingText.text = currentText;
        if (textCoroutine != null)
            StopCoroutine(textCoroutine);
        textCoroutine = StartCoroutine(AnimateLoadingText());
    }

    public void HideLoading()
    {
        loading = false;
        StopCoroutine(AnimateLoadingText());
        background.SetActive(false);
        blackVeil.SetActive(false);
        loadingRing.SetActive(false);
        loadingAnimation.SetActive(false);
        gameObject.SetActive(false);
    }

    public bool IsLoading()
    {
        return loading;
    }

    public bool IsSceneLoading()
    {
        return sceneIsLoading;
    }

    IEnumerator AnimateLoadingText()
    {
        while (loading)
        {
            // The three frames step the dots from one to three, each shown for 0.25 s; text after
            // the size tag renders smaller.
            loadingText.text = currentText + ".  <size=-44>.";
            yield return new WaitForSeconds(0.25f);
            loadingText.text = currentText + ".. <size=-44>.";
            yield return new WaitForSeconds(0.25f);
            loadingText.text = currentText + "...<size=-44>.";
            yield return new WaitForSeconds(0.25f);
        }
    }

    IEnumerator AnimateLoadingRing()
    {
        // Both animation loops end once loading is false, and deactivating the object in
        // HideLoading also halts its coroutines.
        while (loading)
        {
            if(loadingRing.activeSelf)
                loadingRing.transform.Rotate(Vector3.forward, Time.deltaTime * rotationSpeed);
            yield return new WaitForEndOfFrame();
        }
    }    

	void Start () {		
	}

    // Update is called once per frame
    void Update()
    {
    }

    internal void SetText(string text)
    {
        currentText = text;
        // Shows three fixed dots at once; the running text loop overwrites this on its next step.
        loadingText.text = currentText + "...";
    }
}
