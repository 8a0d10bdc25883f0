/*
 * Shows an averaged frame rate on this object's UILabel, refreshed every updateInterval seconds
 * and colored red below 10, yellow below 30 and green otherwise.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5F;

    UILabel l;
    void Start()
    {
        l = GetComponent<UILabel>();
        timeleft = updateInterval;
    }

    float accum = 0.0F;
    int frames = 0;
    float timeleft = 0.0F;

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Sums per-frame rates scaled by timeScale; dividing by frames later gives their mean,
        // e.g. frames at 50, 60 and 70 FPS average to 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            l.text = format;

            if (fps < 10)
                l.material.color = Color.red;
            else if (fps < 30)
                l.material.color = Color.yellow;
            else
                l.material.color = Color.green;

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
