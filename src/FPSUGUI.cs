/*
 * Shows the same interval-averaged frame rate, written to a TextMeshPro UGUI text on the same
 * object.
 */
using UnityEngine;
using TMPro;

public class FPSUGUI : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    private TextMeshProUGUI ourText;

    void Start()
    {
        timeleft = updateInterval;
        // The text component is cached once here, so it must already be on the object when Start
        // runs.
        ourText = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if (Time.deltaTime <= 0f)
        {
            return;
        }
        timeleft -= Time.deltaTime;
        // Sums the per-frame rates scaled by timeScale, so halving timeScale halves the value
        // shown.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0f)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;

            ourText.text = "" + fps.ToString("f2");

            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }
}
