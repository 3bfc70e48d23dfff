/*
 * Merges overlapping timed vibration requests into one intensity reported each frame. Vibrate
 * queues a request stamped with unscaled time, so pausing time scale does not stretch it. Update
 * must be called every frame: it drops expired requests, then passes the strongest remaining
 * intensity, or zero when none remain, to the delegate given at construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VibrationHandler
{
    private readonly Action<float> OnVibrate;

    private readonly List<VibrateItem> vibratesPool;

    public VibrationHandler(Action<float> vibrateDelegate)
    {
        OnVibrate = vibrateDelegate;
        vibratesPool = new List<VibrateItem>(10);
    }
    
    public void Vibrate(float intensity, float lifeTimeSc)
    {
        vibratesPool.Add(new VibrateItem()
        {
            startTime = Time.unscaledTime,
            lifeTime = lifeTimeSc,
            intensity = intensity,
        });
    }

    public void Update()
    {
        // Iterating backwards keeps the remaining indexes valid while items are removed.
        for (int i = vibratesPool.Count - 1; i >= 0; i--)
        {
            // A request stays alive while start plus lifetime is at least the current time. For
            // example, a request started at 2.0 with lifetime 0.5 is dropped on the first Update
            // after 2.5.
            if (vibratesPool[i].lifeTime + vibratesPool[i].startTime < Time.unscaledTime)
            {
                vibratesPool.Remove(vibratesPool[i]);
            }
        }

        var maxItem = getMaxIntensityItem;
        float val = 0;
        
        if (maxItem != null)
        {
            val = maxItem.intensity;
        }

        OnVibrate?.Invoke(val);
    }

    private VibrateItem getMaxIntensityItem
    {
        get
        {
            // Starting the search at zero means requests with zero or negative intensity are never
            // chosen, so a pool holding only those reports zero.
            float maxVal = 0;
            int indexmax = -1;
            for (int i = 0; i < vibratesPool.Count; i++)
            {
                if (vibratesPool[i].intensity > maxVal)
                {
                    maxVal = vibratesPool[i].intensity;
                    indexmax = i;
                }
            }

            if (indexmax >= 0)
            {
                return vibratesPool[indexmax];
            }

            return null;
        }
    }

    public class VibrateItem
    {
        public float startTime;
        public float lifeTime;
        public float intensity;
    }
}
