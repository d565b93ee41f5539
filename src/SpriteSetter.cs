/*
 * A component whose Start and Update methods both do nothing.
 */
using UnityEngine;

public class SpriteSetter : MonoBehaviour 
{
	private void Start () 
	{	
	
	}
	
	private void Update () 
	{
	
	}
}
