/*
 * Tints a sprite with an HSL colour. SetColors only stores the values; ChangeHSL applies them and
 * does nothing until Start has run.
 */
using UnityEngine;

public class SeedColoring :MonoBehaviour
{
	[Range (-180,180)]
	public int hue;

	[Range (-100,100)]
	public int saturation;

	[Range (-100,100)]
	public int lightness;
	public SpriteRenderer sprite;

	private bool isInited;
	
	public void Start ()
	{
		isInited = true;
		ChangeHSL ();
	}

	public void SetColors (int hue, int saturation, int lightness)
	{
		this.hue = hue;
		this.saturation = saturation;
		this.lightness = lightness;
	}

	public void ChangeHSL ()
	{
		if(!isInited) return;
		sprite.color = Functions.HSLToColor (hue, saturation, lightness);
	}
}
