using UnityEngine;
using System.Globalization;

/// <summary>
/// Hue, saturation and brightness are checked etc. Tint Color is also here as it is part of  the sprite color.
/// </summary>
public struct HueSaturationBrightnessTint {

    /// <summary>
    /// The hue as stored. Range supported is -128 to 127.
    /// </summary>
    public int hue;

    /// <summary>
    /// The saturation as stored. Range supported is -128 to 127.
    /// </summary>
    public int saturation;

    /// <summary>
    /// The brightness as stored. Range supported is :-128 to 127
    /// </summary>
    public int brightness;

    /// <summary>
    /// The tint red.
    /// </summary>
    public float tintR;

    /// <summary>
    /// The tint green.
    /// </summary>
    public float tintG;

    /// <summary>
    /// The tint blue.
    /// </summary>
    public float tintB;

    /// <summary>
    /// The tint alpha.
    /// </summary>
    public float tintA;

    /// <summary>
    /// The tint color which is easier to use with Unity3D sprites.
    /// </summary>
    public Color tintColor;

	/// <summary>
	/// Generate via a string input, split by space.  Example: "30 0 0 255 255 255 255" 
	/// </summary>
	/// <param name="input">Input.</param>
	public HueSaturationBrightnessTint(string input){
		string[] splitString = input.Split(' ');
		if(splitString.Length > 0){
            int.TryParse(splitString[0], out hue);
		}else{
			hue = 127;
		}
		if(splitString.Length > 1){
            int.TryParse(splitString[1], out saturation);
		}else{
			saturation = 127;
		}
		if(splitString.Length > 2){
            int.TryParse(splitString[2], out brightness);
		}else{
			brightness = 127;
		}
		//Bake the tint inside this call.
		if(splitString.Length > 6){
			tintR = float.Parse(splitString[3], CultureInfo.InvariantCulture)/255f;
			tintG = float.Parse(splitString[4], CultureInfo.InvariantCulture)/255f;
			tintB = float.Parse(splitString[5], CultureInfo.InvariantCulture)/255f;
			tintA = float.Parse(splitString[6], CultureInfo.InvariantCulture)/255f;
		}else{
			tintR = 1f;
			tintG = 1f;
			tintB = 1f;
			tintA = 1f;
		}
		tintColor = new Color(tintR, tintG, tintB, tintA);
	}
	
	/// <summary>
	/// Generate via  partially defined values when sent in.  The tints are however just defaulted to 255,255,255,255  
	/// </summary>
	/// <param name="hue">Hue.</param>
	/// <param name="sat">Sat.</param>
	/// <param name="bright">Bright.</param>
	public HueSaturationBrightnessTint(int hue,int sat,int bright){
		this.hue = hue;
		this.saturation = sat;
		this.brightness = bright;
		//Bake the tint inside this call.
		tintR = 1f;
		tintG = 1f;
		tintB = 1f;
		tintA = 1f;
		tintColor = new Color(tintR, tintG, tintB, tintA);
	}

	/// <summary>
	/// Generate via same level of detail as string constructor.  Does not parse a string in this route.
	/// </summary>
	/// <param name="hue">Hue.</param>
	/// <param name="sat">Sat.</param>
	/// <param name="bright">Bright.</param>
	/// <param name="r">The red component.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	/// <param name="a">The alpha component.</param>
	public HueSaturationBrightnessTint(int hue, int sat, int bright, float r, float g, float b, float a) {
		this.hue = hue;
		this.saturation = sat;
		this.brightness = bright;
		//Bake the tint inside this call.
		tintR = r/255f;
		tintG = g/255f;
		tintB = b/255f;
		tintA = a/255f;
		tintColor = new Color(tintR, tintG, tintB, tintA);
	}	
	
	/// <summary>
	/// Overload for comparison purposes.
	/// </summary>
	/// <param name="h1">T struct 1</param>
	/// <param name="h2">T struct 2</param>
	public static bool operator ==(HueSaturationBrightnessTint h1, HueSaturationBrightnessTint h2) {
		if (h1.hue!=h2.hue || h1.saturation!=h2.saturation || h1.brightness!=h2.brightness || h1.tintR!=h2.tintR ||
			h1.tintG!=h2.tintG || h1.tintB!=h2.tintB || h1.tintA!=h2.tintA) {
			return false;
		} else {
			return true;
		}
	}
	
	/// <summary>
	/// Overload for comparison purposes.
	/// </summary>
	/// <param name="h1">T struct 1</param>
	/// <param name="h2">T struct 2</param>
	public static bool operator !=(HueSaturationBrightnessTint h1, HueSaturationBrightnessTint h2) {
		if (h1.hue!=h2.hue || h1.saturation!=h2.saturation || h1.brightness!=h2.brightness || h1.tintR!=h2.tintR ||
			h1.tintG!=h2.tintG || h1.tintB!=h2.tintB || h1.tintA!=h2.tintA) {
			return true;
		} else {
			return false;
		}
	}	
	
	/// <summary>
	/// Sets the tint color to what is given as a parameter.  This will also update the RGBA properties of this tint.
	/// </summary>
	/// <param name="newTintColor">New tint color.</param>
	public void SetTintColor(Color newTintColor){
		tintColor = newTintColor;
		tintR = newTintColor.r;
		tintG = newTintColor.g;
		tintB = newTintColor.b;
		tintA = newTintColor.a;
	}
}
