// The world HUD as the scene and its prefab lay it out. The UI canvas is a screen-space canvas: the
// engine puts it at the middle of the screen with the screen's size, so a UI object's position is
// in screen pixels from the bottom left (what the drawers compare with the screen height and the
// pointer) while local positions count from the middle. In the HUD prefab the button groups sit
// in the corners they are anchored to: the left and right buttons at the top, the movement and
// action buttons at the bottom; the groups are scaled at run time (GameplayUI.ScaleUIParents), the
// buttons' offsets inside them are in the prefab's units.
using UnityEngine;

public static class WorldHudPrefabs
{
    [WorldScenePart]
    static void ScreenCanvas()
    {
        var canvas = GameObject.Find("CanvasUI").transform;
        if (!(canvas is RectTransform)) canvas = canvas.gameObject.AddComponent<RectTransform>();
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
    }

    // The HUD prefab's button groups in their corners (the HUD spans the screen: 1280 x 720).
    public static void Layout(Transform hud)
    {
        Place(hud, "-- Left Buttons --", -640f, 360f);
        Place(hud, "-- Left Buttons --/SettingsButtonContainer", 80f, -80f);
        Place(hud, "-- Left Buttons --/PlayerListsButtonX", 80f, -200f);
        Place(hud, "-- Left Buttons --/ShopAndGemsButtonX", 80f, -320f);
        Place(hud, "-- Left Buttons --/GemsAmount", 230f, -320f);
        Place(hud, "-- Left Buttons --/FreeGemsAdX", 80f, -440f);
        Place(hud, "-- Right Buttons --", 640f, 360f);
        Place(hud, "-- Right Buttons --/ChatButtonX", -80f, -80f);
        Place(hud, "-- Right Buttons --/ExpressionsButtonX", -80f, -200f);
        Place(hud, "-- Right Buttons --/ZoomButtonX", -80f, -320f);
        Place(hud, "MoveAndActionButtonsParent/-- Movement Buttons --", -640f, -360f);
        Place(hud, "MoveAndActionButtonsParent/-- Movement Buttons --/LeftMoveButtonX", 150f, 150f);
        Place(hud, "MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX", 400f, 150f);
        Place(hud, "MoveAndActionButtonsParent/-- Action Buttons --", 640f, -360f);
        Place(hud, "MoveAndActionButtonsParent/-- Action Buttons --/JumpButtonX", -400f, 150f);
        Place(hud, "MoveAndActionButtonsParent/-- Action Buttons --/ActionButtonX", -150f, 150f);
    }

    static void Place(Transform root, string path, float x, float y) => WorldUiPrefabs.Rect(root, path).localPosition = new Vector3(x, y, 0f);
}
