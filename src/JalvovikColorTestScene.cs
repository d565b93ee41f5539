/*
 * Prepares per-character colour state for a test scene with several players. It creates one skin
 * tint object and one eyebrow tint object per player, plus arrays holding the last-seen colour,
 * hue, saturation and brightness values. Awake also runs the shared scene lookups; nothing is
 * updated after that.
 */
using UnityEngine;

[ExecuteInEditMode]
public class JalvovikColorTestScene : MonoBehaviour
{
    // Color change variables and the only public color variables
    // Skin
    public Player[] player;
    private HueSaturationBrightnessTint[] skinHueSatAndBright;
    public Color[] skinColor;
    public int[] skinColorHue;
    public int[] skinColorSat;
    public int[] skinColorBright;
    private Color[] lastSkinColor;
    private float[] lastSkinColorHue;
    private float[] lastSkinColorSat;
    private float[] lastSkinColorBright;

    // Eyebrows
    private HueSaturationBrightnessTint[] eyebrowsHueSatAndBright;
    public Color[] eyebrowsColor;
    public int[] eyebrowsColorHue;
    public int[] eyebrowsColorSat;
    public int[] eyebrowsColorBright;
    private Color[] lastEyebrowsColor;
    private float[] lastEyebrowsColorHue;
    private float[] lastEyebrowsColorSat;
    private float[] lastEyebrowsColorBright;

    void Awake()
    {
        ControllerHelper.Init();
        AnimationHelper.Init();

        // Color change stuff
        skinHueSatAndBright = new HueSaturationBrightnessTint[player.Length];
        for (int i = 0; i < skinHueSatAndBright.Length; i++)
        {
            skinHueSatAndBright[i] = new HueSaturationBrightnessTint();
        }

        // Each last-value array takes the length of its own public array, so these lengths need
        // not match player.Length or each other. New arrays start as zeroed colours and zero
        // floats.
        lastSkinColor = new Color[skinColor.Length];
        lastSkinColorHue = new float[skinColorHue.Length];
        lastSkinColorSat= new float[skinColorSat.Length];
        lastSkinColorBright= new float[skinColorBright.Length];

        eyebrowsHueSatAndBright = new HueSaturationBrightnessTint[player.Length];
        for (int i = 0; i < eyebrowsHueSatAndBright.Length; i++)
        {
            eyebrowsHueSatAndBright[i] = new HueSaturationBrightnessTint();
        }

        // The eyebrow arrays follow the same sizing rule as the skin arrays.
        lastEyebrowsColor = new Color[eyebrowsColor.Length];
        lastEyebrowsColorHue = new float[eyebrowsColorHue.Length];
        lastEyebrowsColorSat= new float[eyebrowsColorSat.Length];
        lastEyebrowsColorBright = new float[eyebrowsColorBright.Length];
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
