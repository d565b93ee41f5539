// A new player creates the character (gender, skin tone, country) and goes to the tutorial world.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CharacterCreationTests
{
    const string Menu = "Canvas/CharacterCreationMenu/";

    static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();

    static bool Visible(string path)
    {
        var menu = GameObject.Find(path);
        return menu != null && menu.GetComponent<BaseMenuUI>().GetTweenState() == MenuTweenState.Visible;
    }

    // From the start to the merged character creation scene with the legal text accepted.
    static void ReachCharacterCreation(Start start)
    {
        Assert.True(start.RunUntil(() => GameObject.Find("TitleScreenLogic") == null && Visible("Canvas/LegalTextPopup")));
        Assert.Equal("CharacterCreation", SceneManager.GetActiveScene().name);
        Find<Button>("Canvas/LegalTextPopup/Popup/AcceptButton").Press();
        Assert.Equal(1, PlayerPrefs.GetInt(ConfigData.legalTextsShownKey));
    }

    [Fact]
    public void NewPlayerCreatesCharacterAndGoesToTheTutorialWorld()
    {
        using (var start = new Start())
        {
            ReachCharacterCreation(start);

            Find<Button>(Menu + "SelectMale").Press();
            Transform skinTones = GameObject.Find(Menu + "SkintoneScroll/Viewport/Content").transform;
            skinTones.Find("skincolor" + ConfigData.skinHueSatBrightValues[2].hue).GetComponent<Button>().Press();
            Find<Button>(Menu + "AcceptButton").Press();
            Assert.True(start.RunUntil(() => Visible("Canvas/CountrySelection")));

            GameObject.Find("Canvas/CountrySelection/Flags/Grid/Flag_246").GetComponent<Button>().Press();
            Find<Button>("Canvas/CountrySelection/BackButton").Press();

            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.worldSceneName));
            Assert.Equal(ConfigData.tutorialWorldName.ToUpper(), NetworkClient.currentWorld);
            Assert.Equal(PlayerData.TutorialState.TutorialWorld, StaticPlayer.playerData.GetTutorialState());
            LocalGameServer.PlayerView player = null;
            Assert.True(start.RunUntil(() => (player = start.Host.GameServer.GetPlayer(UserIdent.GetCognitoId())).countryCode == 246
                && player.tutorialState == (int)PlayerData.TutorialState.TutorialWorld));
            Assert.Equal((int)PlayerData.Gender.Male, player.gender);
            Assert.Equal(ConfigData.GetSkinColorIndex(ConfigData.skinHueSatBrightValues[2]), player.skinColorIndex);
        }
    }

    [Fact]
    public void LegalTextIsShownOnlyUntilAccepted()
    {
        using (var start = new Start())
        {
            PlayerPrefs.SetInt(ConfigData.legalTextsShownKey, 1); // accepted on an earlier start
            Assert.True(start.RunUntil(() => GameObject.Find("TitleScreenLogic") == null && GameObject.Find("CharacterCreationLogic") != null));
            Assert.Null(GameObject.Find("Canvas/LegalTextPopup"));
            Assert.Null(GameObject.Find("Canvas/BlackVeil"));
        }
    }

    [Fact]
    public void CountryCodeIsValidOnlyForTheListedCountries()
    {
        Assert.True(CountryCodeValidator.IsCountryCodeValid(246));
        Assert.True(CountryCodeValidator.IsCountryCodeValid(2)); // listed as 002
        Assert.True(CountryCodeValidator.IsCountryCodeValid(999)); // a new player's country
        Assert.False(CountryCodeValidator.IsCountryCodeValid(4));
        Assert.False(CountryCodeValidator.IsCountryCodeValid(0));
        Assert.False(CountryCodeValidator.IsCountryCodeValid(-246));
        Assert.False(CountryCodeValidator.IsCountryCodeValid(1246));
    }
}
