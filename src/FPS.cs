/*
 * Shows a running frame rate on a legacy GUIText on the same object, averaged over each update
 * interval and refreshed once per interval.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    public bool destroyFPSText;
    public float updateInterval = 0.5f;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    void Awake()
    {
        // Awake runs before Start, so a destroyed object never reaches the GUIText check.
        if (destroyFPSText)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Without a GUIText, the component turns itself off and Update never runs.
        if (!GetComponent<GUIText>())
        {
            enabled = false;
            return;
        }
        transform.position = new Vector3(0.85f, 1f, 0f);
        timeleft = updateInterval;
    }

    void Update()
    {
        if (Time.deltaTime <= 0f)
        {
            return;
        }
        timeleft -= Time.deltaTime;
        // Each frame adds its own rate, scaled by timeScale. At 60 fps with a 0.5 s interval,
        // about 30 frames each add 60, so 60.00 is shown.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;

            GetComponent<GUIText>().text = "" + fps.ToString("f2");

            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }
}
