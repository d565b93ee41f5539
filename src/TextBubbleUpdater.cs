/*
 * Holds bubbles until their text has a size, then shows each one and drops it from the list. The
 * index steps back after each removal so the next entry is not skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextBubbleUpdater : MonoBehaviour {
	private List<TextBubble> updateList;

    // Use this for initialization
    void Start () {
		updateList = new List<TextBubble>();
    }
	
	// Update is called once per frame
	void Update () {
		if (updateList.Count > 0) {
			for (int i = 0; i < updateList.Count; i++) {
				if (updateList[i].HasSize()) {
					updateList[i].ShowAndAnimate();
					updateList.RemoveAt(i);
					i--;
				}
			}
		}
	}

	internal void AddBubbleForSizeUpdate(TextBubble textBubble) {
		updateList.Add(textBubble);
	}


}
