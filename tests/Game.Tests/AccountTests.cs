// Register a user name and password, set a recovery e-mail, recover, change the password, log
// out and log in again, from the main menu's personal page and the login scene.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    const string Password = "secret12";

    static MainMenuLogic Logic => MainMenuLogic.GetInstance();

    // A name no other test has registered with the sign-in service.
    static string NewName() => "T" + Guid.NewGuid().ToString("N").Substring(0, 10);

    static void Press(Component component) => component.GetComponent<Button>().Press();

    static void Type(GameObject group, string field, string text)
    {
        var input = group.transform.Find(field).GetComponent<TMP_InputField>();
        input.text = string.Empty;
        input.SimulateTyping(text);
        input.OnSubmit(null);
    }

    static bool Visible(BaseMenuUI menu) => menu != null && menu.GetTweenState() == MenuTweenState.Visible;

    // The player the server already knows, in the main menu, on the personal page.
    static Start PersonalPage()
    {
        var start = new Start(returning: true);
        try
        {
            Assert.True(start.RunUntil(() => GameObject.Find("TitleScreenLogic") == null && Logic != null && Visible(Logic.mainMenuBottomBar) && !Logic.MenuIsAnimating()));
            Press(Logic.mainMenuBottomBar.transform.Find("ButtonAccount"));
            Assert.True(start.RunUntil(() => Visible(Logic.mainMenuPersonal)));
            return start;
        }
        catch
        {
            start.Dispose();
            throw;
        }
    }

    static MainMenuAccountPopup OpenPopup(Start start, GameObject button)
    {
        Press(button.transform);
        MainMenuAccountPopup popup = null;
        Assert.True(start.RunUntil(() => Visible(popup = UnityEngine.Object.FindObjectOfType<MainMenuAccountPopup>())));
        return popup;
    }

    static void Confirm(Start start)
    {
        var confirm = Logic.GetUIElementOfType<BluePopupUI>();
        Assert.True(start.RunUntil(() => Visible(confirm)));
        Press(confirm.transform.Find("PositiveButton"));
    }

    // The texts of the helper bubbles the main menu shows now.
    static string Bubbles()
    {
        string texts = string.Empty;
        foreach (var bubble in UnityEngine.Object.FindObjectsOfType<MainMenuTextBubbleScript>())
            texts += bubble.transform.Find("Label").GetComponent<TextMeshProUGUI>().text + "|";
        return texts;
    }

    static void Register(Start start, string name)
    {
        var popup = OpenPopup(start, Logic.mainMenuPersonal.buttonSelectName);
        Type(popup.groupSetName, "Input TextField Name", name);
        Type(popup.groupSetName, "Input TextField Password", Password);
        Type(popup.groupSetName, "Input TextField Password 2", Password);
        Press(popup.buttonPositive.transform);
        Confirm(start);
    }

    [Fact]
    public void RegisterSetRecoveryEmailLogOutAndLogInAgain()
    {
        string name = NewName();
        string email = name.ToLowerInvariant() + "@example.com";
        using (var start = PersonalPage())
        {
            Register(start, name);
            Assert.True(start.RunUntil(() => StaticPlayer.theRealPlayername == name && UnityEngine.Object.FindObjectOfType<MainMenuAccountPopup>() == null));
            Assert.Equal(name, start.Host.GameServer.GetPlayer(Host.ReturningPlayerId).name);
            Assert.Equal(name, Logic.mainMenuPersonal.playerNameLabel.text);

            var popup = OpenPopup(start, Logic.mainMenuPersonal.buttonSetEmail);
            Type(popup.groupSetRecoveryEmail, "Input TextField Email", email);
            Type(popup.groupSetRecoveryEmail, "Input TextField Email 2", email);
            Press(popup.buttonPositive.transform);
            Assert.True(start.RunUntil(() => StaticPlayer.email == email));
            Assert.Equal(email, Logic.mainMenuPersonal.playerEmailLabel.text);

            Press(Logic.mainMenuPersonal.transform.Find("Contents/ButtonLogout"));
            Confirm(start);
            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.loginSceneName));
            Assert.Equal(UserIdentState.LoggedOut, UserIdent.IsIdReady());

            var login = UnityEngine.Object.FindObjectOfType<MainMenuLogin>();
            Type(login.groupLogin, "Input TextField Name", name);
            Type(login.groupLogin, "Input TextField Password", "wrong-" + Password);
            login.buttonLogIn.Press();
            Assert.True(start.RunUntil(() => GameObject.Find("Helper Bubble Username") != null));
            Assert.Equal("Log in failed! Please try again.", GameObject.Find("Canvas/Helper Bubble Username/Label").GetComponent<TextMeshProUGUI>().text);

            Type(login.groupLogin, "Input TextField Password", Password);
            login.buttonLogIn.Press();
            Assert.True(start.RunUntil(() => Logic != null && GameObject.Find("TitleScreenLogic") == null && StaticPlayer.playerData != null));
            Assert.Equal(Host.ReturningPlayerId, UserIdent.GetCognitoId());
            Assert.Equal(name, StaticPlayer.playerName);
            // The rename and the recovery e-mail are remembered: no second rename, the e-mail shown.
            Assert.Equal(1, StaticPlayer.playerData.nameChangeCounter);
            Assert.Equal(email, StaticPlayer.email);
        }
    }

    [Fact]
    public void RegisterRefusesAnInvalidOrTakenNameWithItsReason()
    {
        using (var start = PersonalPage())
        {
            var popup = OpenPopup(start, Logic.mainMenuPersonal.buttonSelectName);
            Type(popup.groupSetName, "Input TextField Name", "ab");
            Type(popup.groupSetName, "Input TextField Password", Password);
            Type(popup.groupSetName, "Input TextField Password 2", Password);
            Press(popup.buttonPositive.transform);
            Assert.Contains(PlayerNameChecker.GetErrorMessage(NameValidity.TooShort), Bubbles());
            Assert.False(Visible(Logic.GetUIElementOfType<BluePopupUI>()));

            Type(popup.groupSetName, "Input TextField Name", NewName());
            Type(popup.groupSetName, "Input TextField Password 2", "other" + Password);
            Assert.Contains("Passwords do not match.", Bubbles());
            Press(popup.buttonPositive.transform);
            Assert.False(Visible(Logic.GetUIElementOfType<BluePopupUI>()));
            Type(popup.groupSetName, "Input TextField Password 2", Password);

            start.Host.GameServer.AddReturningPlayer("another-player", "TAKEN");
            Type(popup.groupSetName, "Input TextField Name", "TAKEN");
            Press(popup.buttonPositive.transform);
            Confirm(start);
            Assert.True(start.RunUntil(() => Bubbles().Contains(TextManager.GetText("User name already taken!"))));
            Assert.Equal(Host.ReturningPlayerName, start.Host.GameServer.GetPlayer(Host.ReturningPlayerId).name);
        }
    }

    // Nothing in this version opens PopupChangePasswordUI or the send-recovery popup: both are run as
    // MainMenuLogic would show them (the cached menu, CreatePopup).
    [Fact]
    public void ChangePasswordAndRecoverThroughTheSignInService()
    {
        string name = NewName();
        string email = name.ToLowerInvariant() + "@example.com";
        using (var start = PersonalPage())
        {
            Register(start, name);
            Assert.True(start.RunUntil(() => StaticPlayer.theRealPlayername == name && UnityEngine.Object.FindObjectOfType<MainMenuAccountPopup>() == null));
            UserIdent.RegisterEmail(name, email);

            var change = Logic.GetUIElementOfType<PopupChangePasswordUI>();
            var message = Logic.GetUIElementOfType<BluePopupUI>();
            // A too short new password, then a re-entered one that differs, each tell why.
            change.ShowMenu();
            Assert.True(start.RunUntil(() => Visible(change)));
            Type(change.gameObject, change.newPasswordInput.name, "ab");
            Assert.Contains(PasswordChecker.GetErrorMessage(PasswordChecker.Validate("ab")), Bubbles());
            Type(change.gameObject, change.reEnterPasswordInput.name, "other" + Password);
            Assert.Contains("Passwords do not match", Bubbles());
            Func<string, string> changePassword = oldPassword =>
            {
                change.ShowMenu();
                Assert.True(start.RunUntil(() => Visible(change)));
                change.oldPasswordInput.text = oldPassword;
                change.newPasswordInput.text = change.reEnterPasswordInput.text = "n3w" + Password;
                change.doneButton.Press();
                Assert.True(start.RunUntil(() => Visible(message) && !Visible(change)));
                string answer = message.transform.Find("BodyText").GetComponent<TextMeshProUGUI>().text;
                Press(message.transform.Find("ActionButton"));
                Assert.True(start.RunUntil(() => !Visible(message) && change.GetTweenState() == MenuTweenState.Hidden));
                return answer;
            };
            Assert.Equal("Wrong old password.", changePassword("not-" + Password));
            Assert.Equal("Password Changed Successfully!", changePassword(Password));

            string recovered = null;
            Action<string> onRecovered = value => recovered = value;
            UserIdent.OnUserEmailRegistered += onRecovered;
            try
            {
                Logic.CreatePopup(Popup.PersonalSendRecovery);
                MainMenuAccountPopup popup = null;
                Assert.True(start.RunUntil(() => Visible(popup = UnityEngine.Object.FindObjectOfType<MainMenuAccountPopup>())));
                Type(popup.groupSendRecovery, "Input TextField Email", "not-an-email");
                Press(popup.buttonPositive.transform);
                Assert.Contains("Email is not valid", Bubbles());
                Assert.Null(recovered);
                Type(popup.groupSendRecovery, "Input TextField Email", email);
                Press(popup.buttonPositive.transform);
                Assert.Equal(email, recovered);
            }
            finally
            {
                UserIdent.OnUserEmailRegistered -= onRecovered;
            }
        }
    }
}
