// The world canvas's options menu and settings menu as their prefab files hold them (RootUI finds a
// menu's prefab by the menu's type name): the options menu's world, favourite, shop, player info,
// respawn, exit, settings and back buttons; the settings menu's two tabs and its setting rows, each
// row's button calling its toggle the way the scene file sets it (whether it needs a world reload).
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class OptionsPrefabs
{
    static GameObject Template(string name)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        return go;
    }

    static Button Button(Transform root, string path, UnityAction action)
    {
        var button = MainMenuPrefabs.At<Button>(root, path);
        button.image = button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(action);
        return button;
    }

    public static GameObject OptionsMenu()
    {
        var go = Template("OptionsMenuUI");
        var root = go.transform;
        var menu = go.AddComponent<OptionsMenuUI>();
        menu.ringPart = Template("RingPart");
        menu.ringPart.AddComponent<Image>();
        menu.favoriteListFullNotification = MainMenuPrefabs.At<CanvasGroup>(root, "TopGroup/ScaleGroup/FavoriteListFull");
        menu.favoriteOn = new Sprite();
        menu.favoriteOff = new Sprite();
        menu.favoriteError = new Sprite();

        Button(root, "TopGroup/ScaleGroup/FavoriteButton", menu.FavoriteButtonClicked);
        foreach (var text in new[] { "TapToAddText", "CurrentWorldText", "WorldNameText", "WorldPlayerAmountText", "WorldRatingText" })
            MainMenuPrefabs.At<TextMeshProUGUI>(root, "TopGroup/ScaleGroup/" + text);
        MainMenuPrefabs.At<RectTransform>(root, "TopGroup/ScaleGroup/FavButtonBG");
        MainMenuPrefabs.At<Image>(root, "TopGroup/TopVeil");
        MainMenuPrefabs.At<Image>(root, "TopGroup/TopLine");

        var shop = Button(root, "MidGroup/ShopButton", menu.EnterShopButtonClicked);
        MainMenuPrefabs.At<TextMeshProUGUI>(shop.transform, "NewStuffBadge/TextNewStuff");
        MainMenuPrefabs.At<Image>(root, "MidGroup/NotificationIcon");
        Button(root, "MidGroup/AdminToolsButton", menu.AdminToolsButtonClicked).gameObject.SetActive(false);
        MainMenuPrefabs.At<TextMeshProUGUI>(root, "MidGroup/AdminToolsButton/TextAdminTools");
        Button(root, "MidGroup/PlayerInfoButton", menu.PlayerInfoButtonClicked);
        Button(root, "MidGroup/RespawnButton", menu.PlayerRespawnButtonClicked);
        Button(root, "MidGroup/ExitWorldButton", menu.ExitWorldButtonClicked);
        Button(root, "MidGroup/SettingsButton", menu.SettingsButtonClicked);
        foreach (var text in new[] { "TextPlayerInfo", "TextRespawn", "TextExitWorld", "TextSettings" })
            MainMenuPrefabs.At<TextMeshProUGUI>(root, "MidGroup/" + text);

        MainMenuPrefabs.At<Image>(root, "BottomGroup/BottomVeil");
        MainMenuPrefabs.At<Image>(root, "BottomGroup/BottomLine");
        Button(root, "BottomGroup/ButtonBack", menu.BackButtonClicked);
        MainMenuPrefabs.At<TextMeshProUGUI>(root, "BottomGroup/TextBack");
        return go;
    }

    public static GameObject Settings()
    {
        var go = Template("SettingsUI");
        var root = go.transform;
        var settings = go.AddComponent<SettingsUI>();
        settings.enabledTabSprite = new Sprite();
        settings.disabledTabSprite = new Sprite();
        settings.onColor = Color.green;
        settings.offColor = Color.red;

        foreach (var tab in new[] { "GameSettings", "About" })
        {
            MainMenuPrefabs.At<Button>(root, tab + "TabHeader").image = MainMenuPrefabs.At<Image>(root, tab + "TabHeader");
            MainMenuPrefabs.At<TextMeshProUGUI>(root, tab + "TabHeader/TabHeaderTitle");
            MainMenuPrefabs.At<RectTransform>(root, tab + "Tab");
        }
        Setting(settings, "Controls", false);
        Setting(settings, "Audio", false);
        Setting(settings, "Animations", false);
        Setting(settings, "Backgrounds", true);
        Setting(settings, "Shadows", true);
        Setting(settings, "SlotSize", true);
        Button(root, "BackButton", settings.OnBackClicked);
        return go;
    }

    // A setting's row: description, current state, and the button (with its label) that calls the
    // setting's toggle, telling it whether the change needs a world reload.
    static void Setting(SettingsUI settings, string name, bool requiresReload)
    {
        string path = "GameSettingsTab/ScrollView/ItemContainer/ItemGroup" + name;
        var root = settings.transform;
        MainMenuPrefabs.At<TextMeshProUGUI>(root, path + "/ItemDescriptionText");
        MainMenuPrefabs.At<TextMeshProUGUI>(root, path + "/ItemCurrentState");
        MainMenuPrefabs.At<TextMeshProUGUI>(root, path + "/ItemButtonText");
        var call = MainMenuPrefabs.At<BoolCall>(root, path + "/ItemButton");
        call.target = settings;
        call.method = "On" + name + "Toggle";
        call.argument = requiresReload;
        Button(root, path + "/ItemButton", call.Invoke);
    }
}

// A button listener with an argument as a scene file keeps it: target, method name and the bool.
public sealed class BoolCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public bool argument;

    public void Invoke() => target.GetType().GetMethod(method).Invoke(target, new object[] { argument });
}
