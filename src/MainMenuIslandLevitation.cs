/*
 * Moves the object up and down in steps, adding a sine value to its world y on each step, with an
 * optional random phase.
 */
using System;
using UnityEngine;

public class MainMenuIslandLevitation : MonoBehaviour
{
    public float speed = 1f;
    public float amplitude = 0.1f;
    public float offset;
    public bool randomOffset = true;
    float timer;
    float delay;

    private float oneOverSpeed;

    void Start()
    {
        oneOverSpeed = 1f / speed;

        if (randomOffset)
            offset = UnityEngine.Random.Range(-180f, 180f);
    }

    // Update is called once per frame
    void Update()
    {
        float dt = Time.deltaTime;
        delay += dt;

        // Steps only after more than 1/speed seconds; with speed 2 that is every 0.5 s. The y
        // change adds up over steps, and timer advances by one frame's dt per step.
        if (speed != 0f && delay > oneOverSpeed)
        {
            delay = 0f;
            timer += dt;

            Vector3 pos = transform.position;
            pos.y += amplitude * Mathf.Sin(offset + timer);
            transform.position = pos;
        }
    }
}
