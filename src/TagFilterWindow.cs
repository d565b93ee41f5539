/*
 * Holds Inspector references to a tag button prefab and its vertical scroll list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TagFilterWindow : MonoBehaviour
{
	public GameObject tagButtonPrefab;
	public VerticalLayoutGroup scrollContent;
}
