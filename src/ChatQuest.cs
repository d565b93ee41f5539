/*
 * Unity component whose Start and Update hooks are both empty, so it adds no behaviour.
 */
using UnityEngine;

public class ChatQuest : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
