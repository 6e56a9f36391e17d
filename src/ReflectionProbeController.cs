/*
 * Re-renders a reflection probe on every third frame. Each time, it first moves the probe to the
 * main camera's position mirrored through the y = 0 plane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReflectionProbeController : MonoBehaviour
{
    private ReflectionProbe probe;

    void Awake()
    {
        probe = GetComponent<ReflectionProbe>();
        StartCoroutine(ProcessProbeRendering());
    }

    IEnumerator ProcessProbeRendering()
    {
        int frameCounter = 0;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            frameCounter++;

            if(frameCounter%3==0)
            {
                // Flipping only the height puts the probe below the plane when the camera is above
                // it. Example: a camera at (1, 3, 2) puts the probe at (1, -3, 2).
                probe.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y * -1, Camera.main.transform.position.z);
                probe.RenderProbe();
            }

        }
    }

    void Update()
    {

    }
}
