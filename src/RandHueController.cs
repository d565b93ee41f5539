using UnityEngine;
using UnityEngine.UI;

public class RandHueController : MonoBehaviour
{
	public GameObject hue;
	public GameObject normal;

	public Toggle _toggle;

    // Use this for initialization
    void Start ()
	{
		_toggle.onValueChanged.AddListener(toggle);
	}
    
    // Update is called once per frame
    void Update ()
	{
	    
	}

	public void toggle(bool value)
	{
		hue.SetActive(value);
		normal.SetActive(!value);
	}
}
