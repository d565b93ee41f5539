// The character creation scene's prefab and art: the player preview rig that PlayerRenderingForUI
// renders into a UI image (MainMenuLogic's playerRenderingForUIPrefab is a rig of the same kind), and
// the flag sprites of the country menu.
using System.Collections.Generic;
using UnityEngine;

public static class CharacterCreationPrefabs
{
    static readonly string[] bodyParts =
    {
        ConfigData.playerLegs, ConfigData.playerTorso, ConfigData.playerHead,
        ConfigData.playerTopArm, ConfigData.playerBottomArm, ConfigData.playerBack
    };

    // One full flag for every country code the game supports, named so that it ends with the code
    // (UISpriteStorage reads the code from the last three characters).
    public static Sprite[] FullFlags()
    {
        var flags = new List<Sprite>();
        for (int code = 0; code < 1000; code++)
        {
            if (CountryCodeValidator.IsCountryCodeValid(code)) flags.Add(new Sprite { name = "flag_" + code.ToString("D3") });
        }
        return flags.ToArray();
    }

    // The rig's root is what ActivateFixedGear switches on; its rendering camera carries
    // PlayerRenderingForUI (OnPostRender turns the camera's picture into the image's sprite) and looks
    // at the player body beside it. The body parts are animators without animations (blank art).
    public static GameObject PlayerRenderingForUI()
    {
        var root = EngineHost.CreatePrefab("PlayerRenderingForUI");

        var body = SceneKit.Object("PlayerForUI", root.transform).AddComponent<PlayerForUI>();
        foreach (string part in bodyParts)
        {
            var animator = SceneKit.Path(body.transform, part).AddComponent<AnimatorJalvovik>();
            animator.childTransforms = new Transform[0];
            animator.enabledWhenFemale = new bool[0];
            animator.childTransformsOriginalPositions = new Vector2[0];
            animator.childTransformsOriginalOrderInLayer = new int[0];
            animator.blockTypes = new[] { World.BlockType.None };
            animator.animationHotSpots = new AnimationHotSpots[0];
            animator.wearableAnimators = new WearableAnimatorJalvovik[0];
            animator.animationsArray = new AnimatorJalvovik.AnimationsArray[0];
        }
        Transform head = body.transform.Find(ConfigData.playerHead);
        body.pupilLeft = SceneKit.Path<SpriteRenderer>(head, "PupilLeft").transform;
        body.pupilRight = SceneKit.Path<SpriteRenderer>(head, "PupilRight").transform;
        body.eyeLids = SceneKit.Path(head, "EyeLids");
        SceneKit.Path<SpriteRenderer>(head, "EyeLids/Male");
        SceneKit.Path<SpriteRenderer>(head, "EyeLids/Female");
        body.eyeLashes = SceneKit.Path(head, "EyeLashes");
        body.eyebrowsHueSatBrightSpriteRenderer = SceneKit.Path<SpriteRenderer>(head, "Eyebrows");
        body.eyeballsHueSatBrightSpriteRenderer = SceneKit.Path<SpriteRenderer>(head, "Eyeballs");
        body.skinHueSatBrightSpriteRenderers = new[] { SceneKit.Path<SpriteRenderer>(head, "Skin") };
        body.otherHueSatBrightSpriteRenderers = new SpriteRenderer[0];

        var rendering = SceneKit.Object("RenderingCamera", root.transform).AddComponent<PlayerRenderingForUI>();
        rendering.renderTexture = new RenderTexture(64, 64, 24);
        rendering.renderingCamera = rendering.gameObject.AddComponent<Camera>();
        rendering.renderingCamera.targetTexture = rendering.renderTexture;
        rendering.playerForUIScript = body;
        rendering.spriteRenderer = SceneKit.Path<SpriteRenderer>(root.transform, "Sprite");
        rendering.myMaterial = new Material(Shader.Find("Sprites/Default"));
        return root;
    }
}
