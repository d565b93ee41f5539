using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Draws a tracking graph of the recent horizontal positions of the player character and the camera
/// </summary>
public class CameraTracker : MonoBehaviour {

    //Magic number, the maximum number of points to show in the tracking graph
    private static int maxPoints = 100;
	/// <summary>
	/// The line renderer.
	/// </summary>
    private LineRenderer lineRenderer;//Reference to LineRenderer
	/// <summary>
	/// The points.
	/// </summary>
    private Queue<float> points = new Queue<float>();//Queue to hold the most recent samples of the player's position, used to draw a tracking graph

    void Start()
    {
        //Add a LineRenderer to the camera if it is missing
        if (this.GetComponent<LineRenderer>() == null)
        {
            this.gameObject.AddComponent<LineRenderer>();
        }

        //Magic numbers, don't know what they mean
        lineRenderer = this.GetComponent<LineRenderer>();
        lineRenderer.SetWidth(0.01f, 0.01f);

        lineRenderer.useWorldSpace = false;
    }

	/// <summary>
	/// Adds to queue.
	/// </summary>
	/// <param name="value">Value.</param>
	public void AddToQueue(float value)
	{
		points.Enqueue(value);

		if (points.Count > maxPoints)
		{
			points.Dequeue();
		}
	}

    // Update is called once per frame
    void LateUpdate()
    {
        //Enqueue a sample of the player character's position
        points.Enqueue(ControllerHelper.worldController.player.transform.position.x - Camera.main.transform.position.x);

        //Remove sample when for making room for the new one, to keep the length of the line the same as the magic number
        if (points.Count > maxPoints)
        {
            points.Dequeue();
        }

        //Don't draw anything unless you have at least two samples
        if (points.Count < 2)
        {
            return;
        }

        //Draw the line for tracking graph
        float lastPosition = 0;//variable to hold the previous value of player character's position
        int iIndex = 0;//index of the line drawn
        
		lineRenderer.SetVertexCount(points.Count);
        foreach (float f in points)
        {
            if (iIndex == 0)
            {
                lastPosition = f;
            }

            float differenceFromLast = f - lastPosition;
            //Magic numbers, don't know what they mean
			lineRenderer.SetPosition(iIndex, new Vector3((float)iIndex * 0.015f - 0.5f, (differenceFromLast * 2) + 0.65f, -5));
            lastPosition = f;
            iIndex++;
        }
    }
}
