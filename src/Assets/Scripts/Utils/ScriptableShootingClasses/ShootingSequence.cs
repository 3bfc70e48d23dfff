using System;
using UnityEngine;

/// <summary>
/// Drives one scripted shot pattern, sampling its angle, start-distance and speed curves at each
/// shot time and reporting the results through OnEvaluate. Init must run before updating, to derive
/// the pattern length from the angle curve's last key and the spacing between shots. Burst patterns
/// fire every shot in one call, while timed patterns fire at most one shot per frame across the set
/// number of cycles; Reset clears progress before reuse.
/// </summary>
public class ShootingSequence
{
    /// <summary>
    /// Arguments in order: start distance, angle, speed.
    /// </summary>
    public Action<float, float, float> OnEvaluate;

    public ShootingSequenceData Data { get; private set; }
    private float sequenceTimer, intervalTimer, interval, seqDuration, currentSpeed, weaponSpeed;
    private int cyclesDone, shootCount;
    private bool burstDone;

    /// <summary>
    /// Since &amp;&amp; binds tighter than ||, this is true when the final cycle has passed its
    /// duration, or when a burst has already fired.
    /// </summary>
    public bool IsDone => sequenceTimer > seqDuration && cyclesDone == Data.cycles ||
    Data.type == ShootingSequenceType.Burst && burstDone;

    public float TotalDuration => seqDuration * Data.cycles;
    public int TotalShoots => Data.shotsAmount * Data.cycles;

    public ShootingSequence(ShootingSequenceData data)
    {
        Data = data;
    }

    public void Init(float weaponSpeed)
    {
        this.weaponSpeed = weaponSpeed;
        seqDuration = Data.angleCurve.keys[Data.angleCurve.length - 1].time;
        // Four shots over a last key at 1.0 s give 0.25 s between shots.
        interval = seqDuration / Data.shotsAmount;
    }

    public void Reset()
    {
        sequenceTimer = intervalTimer = 0;
        cyclesDone = 0;
        burstDone = false;
        shootCount = 0;
    }

    public void UpdateSequence()
    {
        if (Data.type == ShootingSequenceType.Burst)
        {
            if(!burstDone)
                MakeBurstShoot();
        }
        else
        {
            if (sequenceTimer > seqDuration)
            {
                cyclesDone++;
                if(IsDone)
                    return;
                sequenceTimer = intervalTimer = 0;
                shootCount = 0;
            }

            // The timer check fires at most once per frame, and the interval timer restarts at
            // zero, so any leftover time is lost and shots drift late when frames exceed the
            // interval.
            if (intervalTimer >= interval || sequenceTimer == 0)
            {
                intervalTimer = 0;
                if (shootCount < Data.shotsAmount)
                    EvaluateCurves(sequenceTimer);
            }

            sequenceTimer += Time.deltaTime;
            intervalTimer += Time.deltaTime;
        }
    }

    private void MakeBurstShoot()
    {
        for (int i = 0; i < Data.shotsAmount; i++)
        {
            // Burst shots sample the curves at the times they would have had in a timed pattern,
            // all in the same frame.
            EvaluateCurves(i * interval);
        }

        burstDone = true;
    }

    private void EvaluateCurves(float time)
    {
        float angle = Data.angleCurve.Evaluate(time);
        float distance = Data.startDistanceCurve.Evaluate(time);
        float speed = Data.speedCurve.Evaluate(time);
        // When relativeToWeapon is set, the curve speed is added to the speed passed to Init.
        currentSpeed = Data.relativeToWeapon ? weaponSpeed + speed : speed;
        OnEvaluate?.Invoke(distance, angle, currentSpeed);
        shootCount++;
    }
}
