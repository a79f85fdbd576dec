/*
 * Rotates the object about the world z axis by speed degrees per minute elapsed since a fixed
 * reference time, modulo 360, at start and every 3600 frames.
 */
using System;
using UnityEngine;

public class StarsRotate : MonoBehaviour
{
    DateTime start = new DateTime(2020, 01, 25, 22, 32, 0);
    float speed = 0.2507f;

    // Start is called before the first frame update
    void Start()
    {
        transform.Rotate(speed * (float)((DateTime.Now.ToUniversalTime().AddHours(8) - start).TotalMinutes) % 360 * Vector3.forward, Space.World);
    }

    // Update is called once per frame
    void Update()
    {
        // Skips frames at time zero; each refresh resets rotation first so angles do not
        // accumulate.
        if (Time.time != 0)
            if (Time.frameCount % 3600 == 0)
            {
                transform.rotation = Quaternion.identity;
                transform.Rotate(speed * (float)((DateTime.Now.ToUniversalTime().AddHours(8) - start).TotalMinutes) % 360 * Vector3.forward, Space.World);
            }
    }
}
