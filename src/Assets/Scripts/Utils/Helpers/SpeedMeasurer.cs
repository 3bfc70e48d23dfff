using UnityEngine;

// Tells from the positions given each frame whether an object that should move has got stuck
public class SpeedMeasurer
{
    public const float MeasureTime = 0.5f;      // seconds of one measurement
    public const float StoppedSpeed = 0.1f;     // units per second under which the object counts as stopped
    public const float PauseTime = 0.5f;        // seconds without measuring after Pause (time to start moving)

    private Vector3 lastPosition;
    private bool hasPosition;
    private float time;
    private float distance;
    private float pauseLeft;

    public float LastSpeed { get; private set; } = -1f;

    public void Reset()
    {
        hasPosition = false;
        time = 0f;
        distance = 0f;
        pauseLeft = 0f;
        LastSpeed = -1f;
    }

    public void Pause()
    {
        pauseLeft = PauseTime;
    }

    // Call each frame with the current position: true when the speed of the last measurement was under StoppedSpeed
    public bool IsStopped(Vector3 position)
    {
        float dt = Time.deltaTime;
        if (pauseLeft > 0f)
        {
            pauseLeft -= dt;
            lastPosition = position;
            hasPosition = true;
            return false;
        }
        if (!hasPosition)
        {
            lastPosition = position;
            hasPosition = true;
            return false;
        }

        distance += Vector3.Distance(position, lastPosition);
        time += dt;
        lastPosition = position;
        if (time < MeasureTime) return false;

        LastSpeed = distance / time;
        time = 0f;
        distance = 0f;
        return LastSpeed < StoppedSpeed;
    }
}
