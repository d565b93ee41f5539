using UnityEngine;

public static class AndroidKeyboard
{
	static string _className = "com.selnobex.hotelhideaway.util.AndroidKeyboard";
	static string _methodOpenText = "openText";
    static string _methodOpenTextWithAtlas = "openTextAtlas";
	static string _methodClose = "close";
	static string _methodIsDone = "isDone";
	static string _methodIsCanceled = "isCanceled";
	static string _methodIsVisible = "isVisible";
	static string _methodGetText = "getText";
	static string _methodSetText = "setText";
	static string _methodGetCaretPosition = "getCaretPosition";
	static string _methodSetCaretPosition = "setCaretPosition";
	
	/// <summary>
	/// Gets if the user used "Okay" or hardware back button to leave keyboard (Android only).
	/// </summary>
	/// <value><c>true</c> if done; otherwise, <c>false</c>.</value>
	public static bool IsDone
	{
		get
		{
			return _IsDone();
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether the user didn't leave the visible keyboard by using the "Okay" button (Android only).
	/// </summary>
	/// <value><c>true</c> if is canceled; otherwise, <c>false</c>.</value>
	public static bool IsCanceled
	{
		get
		{
			return _IsCanceled();
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether the keyboard is visible (Android only).
	/// </summary>
	/// <value><c>true</c> if is visible; otherwise, <c>false</c>.</value>
	public static bool IsVisible
	{
		get
		{
			return _IsVisible();
		}
	}
	
	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <value>The text.</value>
	public static string Text
	{
		get
		{
			return _GetText();
		}
	}
	
	public static void SetText(string text)
	{
		_SetText(text);
	}

    public static void SetCaretPosition(int caretPos)
	{
        _SetCaretPosition(caretPos);
    }

    public static int GetCaretPosition()
    {
        return _GetCaretPosition();
    }

    public static void OpenText(string initialText, int caretPos, int characterLimit)
    {
        using ( AndroidJavaClass keyboard = new AndroidJavaClass(_className) )
        {
            keyboard.CallStatic(_methodOpenText, initialText, caretPos, characterLimit);
        }
    }

    public static void OpenTextAndSendAtlas(string initialText, int caretPos, int characterLimit, string atlasName)
    {
        using (AndroidJavaClass keyboard = new AndroidJavaClass(_className))
        {
            keyboard.CallStatic(_methodOpenTextWithAtlas, initialText, caretPos, characterLimit, atlasName);
        }
    }

	public static void Close()
	{
		using ( AndroidJavaClass keyboard = new AndroidJavaClass(_className) )
		{
		    keyboard.CallStatic(_methodClose);
		}
	}

    static bool _IsDone()
    {
        using ( AndroidJavaClass keyboard = new AndroidJavaClass(_className) )
        {
            return keyboard.CallStatic<bool>(_methodIsDone);
        }
    }

    static bool _IsCanceled()
    {
        using ( AndroidJavaClass keyboard = new AndroidJavaClass(_className) )
        {
            return keyboard.CallStatic<bool>(_methodIsCanceled);
        }
    }

    static bool _IsVisible()
    {
        using ( AndroidJavaClass keyboard = new AndroidJavaClass(_className) )
        {
            return keyboard.CallStatic<bool>(_methodIsVisible);
        }
    }

    static string _GetText()
    {
        using ( AndroidJavaClass keyboard = new AndroidJavaClass(_className) )
        {
            return keyboard.CallStatic<string>(_methodGetText);
        }
    }

    static void _SetText(string text)
    {
        using (AndroidJavaClass keyboard = new AndroidJavaClass(_className))
        {
            keyboard.CallStatic(_methodSetText, text);
        }
    }

    static void _SetCaretPosition(int caretPos)
    {
        using (AndroidJavaClass keyboard = new AndroidJavaClass(_className))
        {
            keyboard.CallStatic(_methodSetCaretPosition, caretPos);
        }
    }

    static int _GetCaretPosition()
    {
        using (AndroidJavaClass keyboard = new AndroidJavaClass(_className))
        {
            return keyboard.CallStatic<int>(_methodGetCaretPosition);
        }
    }
}
