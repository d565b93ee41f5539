// The world canvas's admin and moderator tools as their prefab files hold them (RootUI finds a
// menu's prefab by the menu's type name): the admin tools (the admin's own settings and the tools)
// and the moderator's (the world lock and the tools); each tool's player list (a row per other
// player with its check box, the selected player's record beside it); the reasons for a warning or
// a ban, the ban's duration slider, the list of a player's bans or warnings, the players' reports
// and a report's details, and the global message's confirmation (it costs gems).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class WorldAdminPrefabs
{
    // The tools both the admin and the moderator menus open, by their buttons' methods.
    static readonly string[] tools = { "KickPlayer", "WarnPlayer", "BanPlayerFromWorld", "BanPlayerFromGame", "KillPlayer", "SummonPlayer" };

    static GameObject Template(string name)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        return go;
    }

    // A button whose click calls the menu's method of that name.
    public static Button Button(Transform root, string path, MonoBehaviour target, string method)
    {
        var button = WorldUiPrefabs.ImageButton(root, path, 200f, 60f);
        button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));
        return button;
    }

    // A button whose click calls the menu's method with a game object (itself or its row).
    static Button ObjectButton(Transform root, string path, MonoBehaviour target, string method, GameObject argument = null)
    {
        var button = WorldUiPrefabs.ImageButton(root, path, 200f, 60f);
        button.onClick.AddListener(MenuCall.On(button.gameObject, target, method, argument ?? button.gameObject).Invoke);
        return button;
    }

    static void Texts(Transform root, params string[] paths)
    {
        foreach (var path in paths) WorldUiPrefabs.Ui<TextMeshProUGUI>(root, path, 300f, 40f);
    }

    static void Images(Transform root, params string[] paths)
    {
        foreach (var path in paths) WorldUiPrefabs.Ui<Image>(root, path, 40f, 40f);
    }

    static void ToolButtons(Transform root, MonoBehaviour menu)
    {
        foreach (var tool in tools) Button(root, "ToolButtons/" + tool + "Button", menu, tool + "ButtonClicked");
        Button(root, "CloseButton", menu, "Close");
    }

    [WorldMenu]
    static GameObject AdminTools()
    {
        var go = Template("AdminToolsUI");
        var menu = go.AddComponent<AdminToolsUI>();
        Texts(go.transform, "MoreTab/AdminNameText");
        foreach (var setting in new[] { "DoorRights", "EditWorld", "LockWorld", "CanBeSummoned" })
        {
            Button(go.transform, "MoreTab/Viewport/Content/Button" + setting, menu, setting + "ButtonClicked");
            Images(go.transform, "MoreTab/Viewport/Content/CheckBox" + setting);
            Texts(go.transform, "MoreTab/Viewport/Content/Text" + setting);
        }
        ToolButtons(go.transform, menu);
        return go;
    }

    [WorldMenu]
    static GameObject ModTools()
    {
        var go = Template("ModToolsUI");
        var menu = go.AddComponent<ModToolsUI>();
        Texts(go.transform, "MoreTab/ModNameText", "MoreTab/TextLockWorld");
        Button(go.transform, "MoreTab/ButtonLockWorld", menu, "LockWorldButtonClicked");
        Images(go.transform, "MoreTab/CheckBoxLockWorld");
        ToolButtons(go.transform, menu);
        return go;
    }

    [WorldMenu] static GameObject Kick() => PlayerList<AdminToolsKickPlayerUI>("Kick", "AcceptKickButton", true);
    [WorldMenu] static GameObject Warn() => PlayerList<AdminToolsWarnPlayerUI>("Warn", "GiveWarningButton", false);
    [WorldMenu] static GameObject BanFromWorld() => PlayerList<AdminToolsBanPlayerFromWorldUI>("Ban", "AcceptBanButton", true);
    [WorldMenu] static GameObject BanFromGame() => PlayerList<AdminToolsBanPlayerFromGameUI>("Ban", "AcceptBanButton", true);
    [WorldMenu] static GameObject Kill() => PlayerList<AdminToolsKillPlayerUI>("Kill", "AcceptKillButton", true);
    [WorldMenu] static GameObject Summon() => PlayerList<AdminToolsSummonPlayerUI>("Summon", "AcceptSummonButton", true);

    // A tool's player list: header, accept and back buttons, the "all" check box, the rows of the
    // other players (cloned from the row kept switched off; its first child the row's check box
    // button, which calls the menu's <verb>ButtonClicked with itself) and the selected player's
    // record, whose info buttons open the bans and warnings received and given.
    static GameObject PlayerList<T>(string verb, string accept, bool hasAll) where T : BaseMenuUI
    {
        var go = Template(typeof(T).Name);
        var root = go.transform;
        var menu = go.AddComponent<T>();
        Texts(root, "HeaderText", accept + "Text", "BackButtonText");
        Button(root, accept, menu, "PositiveButtonClicked");
        Button(root, "BackButton", menu, "NegativeButtonClicked");
        if (hasAll)
        {
            ObjectButton(root, "Button" + verb + "All", menu, verb + "AllButtonClicked");
            Images(root, "CheckBoxBG" + verb + "All", "CheckBox" + verb + "All");
            Texts(root, "Text" + verb + "All");
        }
        WorldUiPrefabs.Ui<Image>(root, "SettingsBG", 1000f, 600f);
        WorldUiPrefabs.Ui<Image>(root, "BodyBG", 960f, 500f);

        // The rows follow two fixed children of the list (the kick menu reuses rows from the third).
        var content = WorldUiPrefabs.Rect(root, "PlayerTab/Scroll View/Viewport/Content", 500f, 500f);
        WorldUiPrefabs.Rect(content, "TopPadding", 500f, 10f);
        var row = WorldUiPrefabs.Ui<Image>(content, "CloneableElement", 500f, 60f).transform;
        ObjectButton(row, "Button" + verb, menu, verb + "ButtonClicked");
        Texts(row, "Name", "Text" + verb);
        Images(row, "CheckBoxBG" + verb, "CheckBox" + verb);
        row.gameObject.SetActive(false);
        Images(root, "PlayerTab/ElementSelectedImage");

        Texts(root, "MoreTab/PlayerNameText", "MoreTabNotSelectedPlayerText");
        const string record = "MoreTab/Viewport/Content/";
        foreach (var text in new[] { "WarningsText", "ReceivedBansText", "AccountAgeText", "GemsText", "ActiveVIPText", "GivenBansText",
            "WarningsGivenText", "GemsInfoText", "ActiveVIPInfoText", "GivenBansInfoText", "WarningsGivenInfoText" })
        {
            Texts(root, record + text);
        }
        Images(root, record + "GivenBansInfoButtonImage", record + "WarningsGivenInfoButtonImage");
        Button(root, record + "ReceivedBansInfoButton", menu, "BanInfoButtonClicked");
        Button(root, record + "WarningsInfoButton", menu, "WarningInfoButtonClicked");
        Button(root, record + "GivenBansInfoButton", menu, "BansGivenInfoButtonClicked");
        Button(root, record + "WarningsGivenInfoButton", menu, "WarningsGivenInfoButtonClicked");
        return go;
    }

    // The reasons to pick from for a warning or a ban: a row each (the row is its own button).
    [WorldMenu]
    static GameObject Reasons()
    {
        var go = Template("AdminToolsReasonForWarningsAndBansUI");
        var root = go.transform;
        var menu = go.AddComponent<AdminToolsReasonForWarningsAndBansUI>();
        Texts(root, "HeaderText");
        Button(root, "ConfirmButton", menu, "ConfirmButtonClicked");
        Button(root, "BackButton", menu, "NegativeButtonClicked");
        WorldUiPrefabs.Ui<Image>(root, "SettingsBG", 1000f, 600f);
        WorldUiPrefabs.Ui<Image>(root, "BodyBG", 960f, 500f);
        var content = WorldUiPrefabs.Rect(root, "ReasonForWarningsAndBansTab/Scroll View/Viewport/Content", 500f, 500f);
        var row = ObjectButton(content, "CloneableElement", menu, "ReasonSelected").transform;
        Texts(row, "ReasonText");
        row.gameObject.SetActive(false);
        Images(root, "ReasonForWarningsAndBansTab/ElementSelectedImage");
        return go;
    }

    // How long a ban from the game lasts: hours or days on a slider.
    [WorldMenu]
    static GameObject BanDuration()
    {
        var go = Template("SliderUIForBanDuration");
        var root = go.transform;
        var menu = go.AddComponent<SliderUIForBanDuration>();
        menu.hoursAndDaysButtonImages = new[] { WorldPrefabs.Art(), WorldPrefabs.Art() };
        Texts(root, "TopItems/HeaderText", "ReasonText", "RecommentedBanTimeText", "SliderItems/MinAmountText", "SliderItems/MaxAmountText",
            "SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText", "SliderItems/HoursButtonText", "SliderItems/DaysButtonText");
        var slider = WorldUiPrefabs.Ui<Slider>(root, "SliderItems/Slider", 400f, 40f);
        slider.minValue = 1f;
        slider.maxValue = 24f;
        slider.wholeNumbers = true;
        slider.onValueChanged.AddListener(MenuCall.On(slider.gameObject, menu, "NewSliderValueSet", null).Invoke);
        Button(root, "SliderItems/HoursButton", menu, "SwitchToHoursButtonClicked");
        Button(root, "SliderItems/DaysButton", menu, "SwitchToDaysButtonClicked");
        Button(root, "SliderItems/NextButton", menu, "NextButtonPressed");
        Button(root, "SliderItems/PrevButton", menu, "PrevButtonPressed");
        Button(root, "BottomItems/PositiveButton", menu, "PositiveButtonClicked");
        Button(root, "BottomItems/NegativeButton", menu, "NegativeButtonClicked");
        return go;
    }

    // A player's bans or warnings: reason, how long ago and by or to whom, a row each.
    [WorldMenu]
    static GameObject BanAndWarningInfo()
    {
        var go = Template("AdminToolsBanAndWarningInfoUI");
        var root = go.transform;
        var menu = go.AddComponent<AdminToolsBanAndWarningInfoUI>();
        Texts(root, "HeaderText");
        Button(root, "BackButton", menu, "NegativeButtonClicked");
        var content = WorldUiPrefabs.Rect(root, "BanAndWarningInfoTab/Scroll View/Viewport/Content", 500f, 500f);
        var row = WorldUiPrefabs.Ui<Image>(content, "CloneableElement", 500f, 60f).transform;
        Texts(row, "ReasonText", "DaysAgoText", "ByWhoNameText");
        row.gameObject.SetActive(false);
        return go;
    }

    // The players' reports of the last minutes: the reasons to list (a check box each), the time
    // (set on a slider), and a row per report (the row is its own button, opening its details).
    [WorldMenu]
    static GameObject Reports()
    {
        var go = Template("AdminToolsReportsDisplaySystemUI");
        var root = go.transform;
        var menu = go.AddComponent<AdminToolsReportsDisplaySystemUI>();
        var content = WorldUiPrefabs.Rect(root, "ReportsTab/Scroll View/Viewport/Content", 500f, 500f);
        var row = ObjectButton(content, "CloneableElement", menu, "ReportElementClicked").transform;
        Texts(row, "AdditionalInfoReportedName", "AdditionalInfoReason", "AdditionalInfoMessage");
        Images(root, "ReportsTab/ElementSelectedImage", "LoadingRingObject");
        foreach (var (box, method) in new[] { ("Scamming", "Scamming"), ("OffensiveLanguage", "OffensiveLanguage"), ("Bullying", "Bullying"),
            ("Spamming", "Spamming"), ("TradingNon", "TradingNonGameItems"), ("Gambling", "Gambling"), ("SexualContent", "SexualContent"),
            ("BreakingRules", "BreakingRules"), ("Hacking", "HackingSusp") })
        {
            Images(root, "MoreTab/Viewport/Content/CheckBox" + box);
            Button(root, "MoreTab/Viewport/Content/Button" + box, menu, method + "ButtonPressed");
        }
        Texts(root, "TimeHeaderText");
        Button(root, "GetReportsButton", menu, "GetReportsButtonClicked");
        Button(root, "SetTimeButton", menu, "SetTimeButtonClicked");
        Button(root, "BackButton", menu, "NegativeButtonClicked");
        return go;
    }

    // A report's details, a row each, and what to do with it: mark it resolved, go to where it was
    // sent from or to where the reported player is now.
    [WorldMenu]
    static GameObject ReportDetails()
    {
        var go = Template("AdminToolsReportExtraInfoUI");
        var root = go.transform;
        var menu = go.AddComponent<AdminToolsReportExtraInfoUI>();
        var content = WorldUiPrefabs.Rect(root, "ReportInfoTab/Scroll View/Viewport/Content", 500f, 500f);
        var row = WorldUiPrefabs.Ui<Image>(content, "CloneableElement", 500f, 60f).transform;
        Texts(row, "HeaderText", "InfoText");
        row.gameObject.SetActive(false);
        Button(root, "MarkResolvedButton", menu, "MarkAsResolvedButtonClicked");
        Texts(root, "MarkResolvedButtonText");
        Button(root, "WarpToReportLocationButton", menu, "WarpToReportLocation");
        Button(root, "WarpToReportedPlayerButton", menu, "WarpToReportedPlayerLocation");
        Button(root, "BackButton", menu, "NegativeButtonClicked");
        return go;
    }

    // A line to every player online costs gems: send or cancel.
    [WorldMenu]
    static GameObject MassMessage()
    {
        var go = Template("MassMessagePopupUI");
        var menu = go.AddComponent<MassMessagePopupUI>();
        Texts(go.transform, "HeaderText", "BodyText");
        Button(go.transform, "SendButton", menu, "MassMessageSendClicked");
        Button(go.transform, "CancelButton", menu, "MassMessageCancelClicked");
        return go;
    }
}

// A persistent call as a prefab holds it: the script, the method and the object it passes, if any
// (a list row's check box button passes itself); a slider's call drops the slider's value.
public class MenuCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public GameObject argument;

    public static MenuCall On(GameObject go, MonoBehaviour target, string method, GameObject argument)
    {
        var call = go.AddComponent<MenuCall>();
        call.target = target;
        call.method = method;
        call.argument = argument;
        return call;
    }

    public void Invoke()
    {
        if (argument == null) target.GetType().GetMethod(method, Type.EmptyTypes).Invoke(target, null);
        else target.GetType().GetMethod(method, new[] { typeof(GameObject) }).Invoke(target, new object[] { argument });
    }

    public void Invoke(float value) => Invoke();
}
