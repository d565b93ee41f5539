using TMPro;
using UnityEngine;

/// <summary>
/// simple script attached to a text mesh pro which shows how long until an endtime passes
/// usage: call Init, then set endTime to any DateTime via SetNewEndTime
/// </summary>
public class TextTimerUpdater : MonoBehaviour {

	private TextMeshProUGUI textToUpdate;
	private bool isInited = false;
	private System.DateTime endTime;
	private int lastSecondsValue = -1;
	private bool selfDestruct;

	void Update() {
		if (isInited) {
			var now = JalvovikTime.Get();
			if (now > endTime) {
				if (selfDestruct) {
					textToUpdate.text = string.Empty;
					Destroy(this);
				}
				return;
			}
			else {
				if (now.Second != lastSecondsValue) {
					lastSecondsValue = now.Second;
					textToUpdate.text = Functions.GetStringFromTimeSpan(endTime - now, 2);
				}
			}
		}
	}

	public void Init(bool selfDestructWhenEndTimeReached = true) {
		isInited = true;
		textToUpdate = GetComponent<TextMeshProUGUI>();
		selfDestruct = selfDestructWhenEndTimeReached;
	}

	/// <summary>
	/// updates end time of this timer, restarting if it was done
	/// </summary>
	public void SetNewEndTime(System.DateTime newEndTime, bool forceRefresh = false) {
		endTime = newEndTime;
		if (forceRefresh)
			lastSecondsValue = -1;
	}
}
