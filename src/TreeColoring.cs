/*
 * Tints a sprite from hue, saturation and lightness offsets plus an alpha, using
 * Functions.HSLToColor.
 */
using UnityEngine;

public class TreeColoring : MonoBehaviour {

	[Range(-180, 180)]
	public int hue;

	[Range(-100, 100)]
	public int saturation;

	[Range(-100, 100)]
	public int lightness;

	public SpriteRenderer sprite;

	/// <summary>
	/// ChangeHSL does nothing until Start has run.
	/// </summary>
	private bool isInited;

    public float alpha = 1f;

    private Color tempColor;

	public void Start() {
		this.isInited = true;
		this.ChangeHSL ();
	}

    /// <summary>
    /// Only stores the values; call ChangeHSL afterwards to apply them.
    /// </summary>
    public void SetColors(int hue, int saturation, int lightness)
    {
        this.hue = hue;
        this.saturation = saturation;
        this.lightness = lightness;
    }

    public void ChangeHSL() {
		if (!this.isInited) {
			return;
		}
        this.tempColor = Functions.HSLToColor(this.hue,this.saturation,this.lightness);
        this.tempColor.a = this.alpha;
        this.sprite.color = this.tempColor;
	}
}
