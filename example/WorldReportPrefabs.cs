// The world canvas's report menus as their prefab files hold them (RootUI finds a menu's prefab by
// the menu's type name): the list of reasons to report a player for, the report with its message
// field, mute box and report / cancel buttons, and the slider that sets the time span of the reports
// an admin looks through (minutes or hours).
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static WorldUiPrefabs;

public static class WorldReportPrefabs
{
    static Button Button(Transform root, string path, UnityAction action, float width = 200f, float height = 60f)
    {
        var button = WorldUiPrefabs.ImageButton(root, path, width, height);
        button.onClick.AddListener(action);
        return button;
    }

    static TextMeshProUGUI Text(Transform root, string path, float width = 400f)
    {
        return WorldUiPrefabs.Ui<TextMeshProUGUI>(root, path, width, 40f);
    }

    // The reasons, a button each on the element's background, copied from the cloneable element; a
    // button is drawn by its text and passes it.
    [WorldMenu]
    static GameObject ReportReasons()
    {
        var go = Template("ReportPopupReasonsUI", 700f, 900f);
        var root = go.transform;
        var ui = go.AddComponent<ReportPopupReasonsUI>();
        ui.bgSpriteDark = WorldPrefabs.Art(640, 80);
        ui.bgSpriteLight = WorldPrefabs.Art(640, 80);
        WorldUiPrefabs.Ui<Image>(root, "ReasonsBG", 700f, 900f);
        Text(root, "HeaderText", 600f);
        Button(root, "BackButton", ui.NegativeButtonClicked, 60f, 60f);
        WorldUiPrefabs.Ui<Image>(root, "BodyBG", 660f, 760f);
        WorldUiPrefabs.Ui<ScrollRect>(root, "BodyBG/ReportReasonsList/Scroll View", 640f, 740f);
        WorldUiPrefabs.Ui<VerticalLayoutGroup>(root, "BodyBG/ReportReasonsList/Scroll View/Viewport/Content", 640f, 740f);
        var element = WorldUiPrefabs.Ui<Image>(root, "BodyBG/ReportReasonsList/Scroll View/Viewport/Content/CloneableElement", 640f, 80f).transform;
        var call = element.gameObject.AddComponent<ReportReasonCall>();
        call.menu = ui;
        call.reason = Text(element, "Button", 600f);
        var button = WorldUiPrefabs.Ui<Button>(element, "Button");
        button.targetGraphic = call.reason;
        button.onClick.AddListener(call.Click);
        return go;
    }

    // The report of a player: who, the message (written here, or the chat line reported), whether to
    // mute the player, and report / cancel.
    [WorldMenu]
    static GameObject Report()
    {
        var go = Template("ReportPopupUI", 800f, 700f);
        var root = go.transform;
        var ui = go.AddComponent<ReportPopupUI>();
        WorldUiPrefabs.Ui<Image>(root, "ReportInnerBG", 760f, 560f);
        WorldUiPrefabs.Ui<Image>(root, "ReportInnerBG/PlayerBG", 700f, 60f);
        WorldUiPrefabs.Ui<Text>(root, "ReportInnerBG/PlayerBG/PlayerBGInner/ReportedPlayerLabel", 680f, 50f);
        Text(root, "ReportInnerBG/ReportMessageHeader", 700f);
        Text(root, "ReportInnerBG/ReasonRequestedText", 700f);
        WorldUiPrefabs.Ui<Image>(root, "ReportInnerBG/MessageBG", 700f, 200f);
        var field = WorldUiPrefabs.Ui<TMP_InputField>(root, "ReportInnerBG/MessageBG");
        field.textComponent = Text(root, "ReportInnerBG/MessageBG/Text", 680f);
        var edited = field.gameObject.AddComponent<ReportMessageCall>();
        edited.menu = ui;
        field.onValueChanged.AddListener(edited.Edited);
        WorldUiPrefabs.Ui<Image>(root, "ReportInnerBG/CheckBoxBGMute", 48f, 48f);
        WorldUiPrefabs.Ui<Image>(root, "ReportInnerBG/CheckBoxMute", 40f, 40f);
        Text(root, "ReportInnerBG/TextMute");
        Button(root, "ReportInnerBG/ButtonMute", ui.MuteButtonClicked, 400f, 60f);
        Button(root, "ReportReportButton", ui.ReportReportClicked);
        Button(root, "ReportCancelButton", ui.ReportCancelClicked);
        return go;
    }

    // The time span, 1 to 60 minutes or 1 to 24 hours, the minutes button lit first.
    [WorldMenu]
    static GameObject ReportTimeSlider()
    {
        var go = Template("SliderUIForReportTime", 600f, 500f);
        var root = go.transform;
        var ui = go.AddComponent<SliderUIForReportTime>();
        ui.hoursAndMinutesButtonImages = WorldPrefabs.Arts(2, 120, 60);
        Text(root, "TopItems/HeaderText", 560f);
        Text(root, "RecommentedTimeText", 560f);
        Button(root, "SliderItems/MinutesButton", ui.SwitchToMinutesButtonClicked, 120f, 60f).image.sprite = ui.hoursAndMinutesButtonImages[1];
        Button(root, "SliderItems/HoursButton", ui.SwitchToHoursButtonClicked, 120f, 60f).image.sprite = ui.hoursAndMinutesButtonImages[0];
        var slider = WorldUiPrefabs.Ui<Slider>(root, "SliderItems/Slider", 400f, 40f);
        slider.wholeNumbers = true;
        slider.maxValue = 60f;
        slider.minValue = 1f;
        slider.value = 5f;
        var changed = slider.gameObject.AddComponent<ReportTimeSliderCall>();
        changed.menu = ui;
        slider.onValueChanged.AddListener(changed.Changed);
        Text(root, "SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText", 60f).text = "5";
        Text(root, "SliderItems/MaxAmountText", 60f).text = "60";
        Text(root, "SliderItems/MinAmountText", 60f).text = "1";
        Button(root, "SliderItems/NextButton", ui.NextButtonPressed, 60f, 60f);
        Button(root, "SliderItems/PrevButton", ui.PrevButtonPressed, 60f, 60f);
        Button(root, "BottomItems/PositiveButton", ui.PositiveButtonClicked);
        Button(root, "BottomItems/NegativeButton", ui.NegativeButtonClicked);
        return go;
    }
}

// The persistent calls of the report menus that pass what the prefab holds, not the event's value:
// a reason button passes its own text; the message field and the time slider call their menu's
// method without the new text or value.
public class ReportReasonCall : MonoBehaviour
{
    public ReportPopupReasonsUI menu;
    public TextMeshProUGUI reason;

    public void Click() => menu.ReasonButtonClicked(reason);
}

public class ReportMessageCall : MonoBehaviour
{
    public ReportPopupUI menu;

    public void Edited(string text) => menu.OnMessageEdited();
}

public class ReportTimeSliderCall : MonoBehaviour
{
    public SliderUIForReportTime menu;

    public void Changed(float value) => menu.NewSliderValueSet();
}
