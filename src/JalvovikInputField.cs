/*
 * Static wrapper around one CustomKeyboard. Open creates the keyboard on first use, and the scene
 * instance's Update then polls it every 0.2 seconds while open, truncating text to the limit and
 * firing the complete or cancel path. Init must find or create that scene object, instantiated
 * from a prefab and kept across scene loads, or no polling happens. Callbacks stay set until
 * ClearCallbacks or ClearData; every finishing path marks the field closed and resets the
 * character limit to 0, so callers set a limit before each Open.
 */
using System;
using UnityEngine;
public class JalvovikInputField:MonoBehaviour
{
    public delegate bool onCompleteCallbackDelegate(string text, bool wasSubmit);
	private static JalvovikInputField instance = null;
    private static CustomKeyboard keyboard;
	private static JalvovikInputField.onCompleteCallbackDelegate onCompleteCallback;
	private static Action<string> onCancelCallback;
	private static Action<string> onCloseCallback;
	private static bool isOpen = false;
	private static float updateTimer = 0f;
	private const float updateIntervalInSeconds = 0.2f;
    public static void Init()
	{
		if (JalvovikInputField.instance == null)
		{
			GameObject inputFieldObject = GameObject.Find("JalvovikInputField");
			if (inputFieldObject != null)
			{
				JalvovikInputField.instance = inputFieldObject.GetComponent<JalvovikInputField>();
			}
			else
			{
				// The name is set so that a later Init finds this object with GameObject.Find
				// instead of creating another.
				inputFieldObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/JalvovikInputField") as GameObject) as GameObject);
				inputFieldObject.name = "JalvovikInputField";
				JalvovikInputField.instance = inputFieldObject.GetComponent<JalvovikInputField>();
				UnityEngine.Object.DontDestroyOnLoad(inputFieldObject);
			}
		}
		// Init logs the error but still resets isOpen.
		if (JalvovikInputField.instance == null)
		{
			Debug.LogError("Missing input field prefab!");
		}
		JalvovikInputField.isOpen = false;
	}
    public static void SetCharacterLimit(int limit)
	{
		CustomKeyboard.SetCharacterLimit(limit);
	}
    public static string GetText()
	{
		if (keyboard != null)
		{
			return keyboard.GetText();
		}
		return string.Empty;
	}
    private void Update()
	{
		if (JalvovikInputField.isOpen)
		{
			JalvovikInputField.updateTimer += Time.deltaTime;
			if (JalvovikInputField.updateTimer >= JalvovikInputField.updateIntervalInSeconds)
			{
				JalvovikInputField.updateTimer = 0f;
				if (JalvovikInputField.keyboard != null)
				{
					JalvovikInputField.keyboard.TruncateToCharLimit();
					// Done is checked before canceled, so a keyboard reporting both goes to
					// OnComplete, which then routes it to OnCancel.
					if (JalvovikInputField.keyboard.IsDone())
					{
						JalvovikInputField.OnComplete();
					}
					else if (JalvovikInputField.keyboard.IsCanceled())
					{
						JalvovikInputField.OnCancel();
					}
				}
			}
		}
	}
    public static void Open(string text = "", TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = false, bool multiline = false, bool secure = false, bool alert = false, bool keepLastKnownText = true)
	{
		if (JalvovikInputField.keyboard == null)
		{
			JalvovikInputField.keyboard = new CustomKeyboard();
		}
		if (keepLastKnownText)
		{
			JalvovikInputField.keyboard.Open(CustomKeyboard.GetLastKnownText(), keyboardType, autocorrection, multiline, secure, alert);
		}
		else
		{
			JalvovikInputField.keyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert);
		}
		// The timer is preset to the interval, so the first Update after opening polls at once
		// instead of 0.2 seconds later.
		JalvovikInputField.updateTimer = JalvovikInputField.updateIntervalInSeconds;
		JalvovikInputField.isOpen = true;
	}
    public static void ClearData()
	{
		CustomKeyboard.SetLastKnownText(string.Empty);
		JalvovikInputField.ClearCallbacks();
		// Dropping the keyboard makes the next Open create a fresh one.
		JalvovikInputField.keyboard = null;
		JalvovikInputField.isOpen = false;
		CustomKeyboard.SetCharacterLimit(0);
	}
    internal static void ClearCallbacks()
	{
		JalvovikInputField.onCompleteCallback = null;
		JalvovikInputField.onCancelCallback = null;
		JalvovikInputField.onCloseCallback = null;
	}
    public static void SetOnComplete(JalvovikInputField.onCompleteCallbackDelegate onComplete)
	{
		JalvovikInputField.onCompleteCallback = onComplete;
	}
    public static void SetOnCancel(Action<string> onCancel)
	{
		JalvovikInputField.onCancelCallback = onCancel;
	}
    public static void SetOnClose(Action<string> onClose)
	{
		JalvovikInputField.onCloseCallback = onClose;
	}
    public static void Close()
	{
		if (JalvovikInputField.keyboard != null)
		{
			JalvovikInputField.keyboard.Close();
		}
		JalvovikInputField.OnClose();
	}
    private static void OnComplete()
	{
		JalvovikInputField.isOpen = false;
		if (JalvovikInputField.keyboard != null)
		{
			// A canceled or unfinished keyboard takes the cancel path instead.
			if (JalvovikInputField.keyboard.IsCanceled() || !JalvovikInputField.keyboard.IsDone())
			{
				JalvovikInputField.OnCancel();
				return;
			}
			if (JalvovikInputField.onCompleteCallback != null)
			{
				// The completion callback always gets wasSubmit true. Its returned bool is not
				// read, and the last known text is cleared only when a callback exists.
				JalvovikInputField.onCompleteCallback(JalvovikInputField.keyboard.GetText(), true);
				CustomKeyboard.SetLastKnownText(string.Empty);
			}
		}
		CustomKeyboard.SetCharacterLimit(0);
	}
    private static void OnCancel()
	{
		JalvovikInputField.isOpen = false;
		if (JalvovikInputField.keyboard != null && JalvovikInputField.onCancelCallback != null)
		{
			JalvovikInputField.onCancelCallback(JalvovikInputField.keyboard.GetText());
		}
		CustomKeyboard.SetCharacterLimit(0);
	}
    private static void OnClose()
	{
		JalvovikInputField.isOpen = false;
		if (JalvovikInputField.keyboard != null && JalvovikInputField.onCloseCallback != null)
		{
			JalvovikInputField.onCloseCallback(JalvovikInputField.keyboard.GetText());
		}
		CustomKeyboard.SetCharacterLimit(0);
	}
    public bool IsFocused()
	{
		// This instance method reads only the static keyboard.
		return JalvovikInputField.keyboard != null && JalvovikInputField.keyboard.IsVisible();
	}
    public static bool IsOpen()
	{
		return JalvovikInputField.isOpen;
	}
}
