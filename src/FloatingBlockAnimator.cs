/*
 * Bobs an object up and down around a base local position. Nothing moves until
 * SetOriginalLocalPosition supplies that base and sets isStarted.
 */
using UnityEngine;

public class FloatingBlockAnimator : MonoBehaviour
{
    private Transform myTransform;
    private bool isStarted;

    private Vector3 originalLocalPosition;

    private float speed = 0.4f;
    private Vector3 minPosition = new Vector3(0.0f, -0.02f, 0.0f);
    private Vector3 maxPosition = new Vector3(0.0f, 0.02f, 0.0f);

    private float sinLerpValue;

    void Update()
    {
        if(isStarted == true)
        {
            sinLerpValue += Time.deltaTime * speed;

            // The phase 0..1 maps to 0..2π, and the sine is shifted to 0..1 to pick a point from
            // min to max. At 0.4 per second one bob takes 2.5 s. At phase 0.25, sin(π/2) gives 1,
            // so the offset is +0.02.
            myTransform.localPosition = originalLocalPosition + Vector3.Lerp(minPosition, maxPosition, (Mathf.Sin(Mathf.Lerp(0.0f, Mathf.PI * 2.0f, sinLerpValue)) + 1.0f) * 0.5f);

            if(sinLerpValue >= 1.0f)
            {
                sinLerpValue = 0.0f;
            }
        }
    }

    public void SetOriginalLocalPosition(Vector3 localPosition)
    {
        myTransform = transform;
        originalLocalPosition = localPosition;

        isStarted = true;
    }
}
