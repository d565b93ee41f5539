/*
 * Runs as a full-screen image effect that feeds a grayscale amount and three multipliers to a
 * shader material for each rendered frame. The multipliers change in three ways. The F key or the
 * Effect button starts a blend toward random targets in Update. The Lightning button starts a
 * coroutine loop that flashes them to 2 and back. The Default button stops both and resets them to
 * 1. The material is built lazily from curShader and destroyed in OnDisable.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class ScreenEffect : MonoBehaviour {

	[Range(0, 1)]
	public float grayScaleAmount = 1;

	[Range(0, 2)]
	public float multiplierX = 1, multiplierY = 1, multiplierZ = 1;

	public bool isSecondaryCamera = false;
	public Shader curShader;

	private float speed = 1f;
	private Material curMaterial;
	private Vector3 originalMultiplier, targetMultiplier;

	private float lerpValue;
	private bool isAnimating = false;

	private bool isLightningActive = false;

	/// <summary>
	/// The material is hidden and not saved with the scene, so OnDisable must destroy it. It is
	/// only read after OnRenderImage has checked that curShader is set.
	/// </summary>
	Material material
	{
		get
		{
			if (curMaterial == null)
			{
				curMaterial = new Material(curShader);
				curMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return curMaterial;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Disabling the component stops OnRenderImage from being called, so frames render without
		// the effect.
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}

		if (curShader != null)
		{
			if (!curShader.isSupported)
			{
				enabled = false;
			}
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.F)) {
			StartAnimation();
		}

		if (isAnimating) {
			// At speed 1 the blend takes about one second. The step that reaches 1 snaps exactly
			// to the targets instead of overshooting.
			lerpValue += Time.deltaTime * speed;

			if (lerpValue >= 1f) {
				multiplierX = targetMultiplier.x;
				multiplierY = targetMultiplier.y;
				multiplierZ = targetMultiplier.z;
				isAnimating = false;
			} 
			else {
				multiplierX = Mathf.Lerp(originalMultiplier.x, targetMultiplier.x, lerpValue);
				multiplierY = Mathf.Lerp(originalMultiplier.y, targetMultiplier.y, lerpValue);
				multiplierZ = Mathf.Lerp(originalMultiplier.z, targetMultiplier.z, lerpValue);
			}
		}
	}

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture sourceTexture, RenderTexture destTexture) {
		if (curShader != null) {
			material.SetFloat("_LuminosityAmount", grayScaleAmount);

			material.SetFloat("_MultiplierX", multiplierX);
			material.SetFloat("_MultiplierY", multiplierY);
			material.SetFloat("_MultiplierZ", multiplierZ);

			Graphics.Blit(sourceTexture, destTexture, material);
		} 
		else {
			Graphics.Blit(sourceTexture, destTexture);
		}
	}

	private void StartAnimation() {
		originalMultiplier.x = multiplierX;
		originalMultiplier.y = multiplierY;
		originalMultiplier.z = multiplierZ;
		// Targets cover the full 0–2 slider range. The blend starts from the current values, even
		// if a blend is already running.
		targetMultiplier.x = Random.Range(0f, 2f);
		targetMultiplier.y = Random.Range(0f, 2f);
		targetMultiplier.z = Random.Range(0f, 2f);

		lerpValue = 0f;

		isAnimating = true;
	}

	private IEnumerator StartLightning() {
		int counter = 0;
		// The integer Random.Range excludes its upper bound, so a burst has 3 to 5 flashes.
		int maxCount = Random.Range(3, 6);

		while(counter < maxCount) {
			yield return new WaitForSeconds(Random.Range(0.03f, 0.1f));
			multiplierX = 2;
			multiplierY = 2;
			multiplierZ = 2;
			yield return new WaitForSeconds(Random.Range(0.03f, 0.08f));
			multiplierX = 1;
			multiplierY = 1;
			multiplierZ = 1;
			counter += 1;
		}

		// After each burst, waits 2–5 seconds and starts another only while isLightningActive is
		// still set. Clearing that flag or calling StopAllCoroutines ends the cycle.
		StartCoroutine(WaitForLightning());
	}

	private IEnumerator WaitForLightning() {
		yield return new WaitForSeconds(Random.Range(2f, 5f));
		if (isLightningActive) {
			StartCoroutine(StartLightning());
		}
	}

	private void SetToDefault() {
		multiplierX = 1;
		multiplierY = 1;
		multiplierZ = 1;
	}

	void OnDisable() {
		if (curMaterial) {
			DestroyImmediate(curMaterial);
		}
	}

	void OnGUI() {
		// Buttons of the secondary camera sit at 16% of screen height instead of 8%, so with 7%
		// tall buttons the two rows don't overlap.
		float offset = 0.08f;
		if (isSecondaryCamera) {
			offset = 0.16f;
		}

		if (GUI.Button(new Rect(Screen.width * 0.65f, Screen.height * offset, Screen.width * 0.2f, Screen.height * 0.07f), "Effect: \n" + multiplierX + ", " + multiplierY + ", " + multiplierZ)) {
			isLightningActive = false;
			StopAllCoroutines();
			StartAnimation();
		}

		if (GUI.Button(new Rect(Screen.width * 0.45f, Screen.height * offset, Screen.width * 0.2f, Screen.height * 0.07f), "Lightning")) {
			// This guard keeps a second lightning loop from starting while one is already running.
			if (!isLightningActive) {
				StartCoroutine(StartLightning());
				isLightningActive = true;
			}
		}

		if (GUI.Button(new Rect(Screen.width * 0.25f, Screen.height * offset, Screen.width * 0.2f, Screen.height * 0.07f), "Default")) {
			isLightningActive = false;
			StopAllCoroutines();
			isAnimating = false;
			SetToDefault();
		}
	}
}
