/*
 * Builds a ring of pooled elements around this object in Start and then spins the ring a little
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetRing : MonoBehaviour
{
    public GameObject prefabCloneableRingElement;
    public int amountOfElements;
    public float distance = 100;
    private float speed = 0.1f;

    private bool animate = false;

    void Start()
    {
        var parent = this.transform;
        float acc_angle = 0;
        // The elements are spaced evenly around the circle. With 8 elements the step is 45°, and
        // the element at angle a sits at (sin a, cos a) × distance, so the first one points
        // straight up. Angles are converted to radians for Mathf.Sin and Mathf.Cos.
        float angle_step = 360f / amountOfElements;
        for (int i = 0; i < amountOfElements; i++)
        {
            var ringElement = MainMenuPoolManager.GetRingPart();
            ringElement.transform.SetParent(parent);

            var angle = acc_angle * Mathf.PI / 180;
            ringElement.transform.localScale = Vector3.one;
            ringElement.transform.localPosition = new Vector3(
                Mathf.Sin(angle) * distance,
                Mathf.Cos(angle) * distance,
                0);

            // Turns each element by −a so its up axis points away from the centre of the ring.
            ringElement.transform.eulerAngles = new Vector3(0, 0, -acc_angle);

            acc_angle += angle_step;
        }

        animate = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            // Rotates by 0.1 degrees per frame about −Z, so the turning speed depends on the frame
            // rate.
            transform.Rotate(-Vector3.forward * speed);
        }
    }
}
