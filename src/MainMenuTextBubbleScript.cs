/*
 * Places a text bubble at a given world position with the given text. Setup relies on Awake having
 * found the Label child, and it skips the text when that child has no label.
 */
using UnityEngine;
using TMPro;

public class MainMenuTextBubbleScript : MonoBehaviour {

	private TextMeshProUGUI labelText = null;

	// Use this for initialization
	void Awake () {
		//Components
		labelText = this.transform.Find("Label").GetComponent<TextMeshProUGUI>();
	}
	
	public void Setup(string _text, Vector3 _position){

		if(labelText != null){
			labelText.text = _text;
		}

		this.transform.position = _position;
	}
}
