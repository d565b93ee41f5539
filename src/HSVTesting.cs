/*
 * Each frame, in edit mode too, recolours the assigned sprite from the inspector's hue, saturation
 * and lightness.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HSVTesting : MonoBehaviour {

	[Range(-180f, 180f)]
	public int hue;

	[Range(-100f, 100f)]
	public int saturation;

	[Range(-100f, 100f)]
	public int lightness;
	
	public SpriteRenderer sprite;

	void Update() {
		sprite.color = Functions.HSLToColor(hue, saturation, lightness);
	}
}
