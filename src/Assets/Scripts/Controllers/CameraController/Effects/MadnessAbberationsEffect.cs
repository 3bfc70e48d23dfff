/*
 * Pulses chromatic aberration between 0 and a maximum while active, with the speed and maximum
 * rising with the madness level passed to Start. Stop zeroes the aberration at once.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MadnessAbberationsEffect
{
	private VignetteAndChromaticAberration aberration;
	private int level;
	private bool active;
	private float speed;
	private float maxValue;

	public MadnessAbberationsEffect(VignetteAndChromaticAberration aberration)
	{
		this.aberration = aberration;
	}

	public void Start(int _level)
	{
		level = _level;

		// Level 0 gives speed 24 and maximum 10; level 2 gives speed 72 and maximum 20.
		speed = 1.2f * (20 * (level + 1));
		maxValue = 10 + 5 * level;
		
		active = true;
	}

	public void Stop()
	{
		active = false;
		maxValue = 0;
		aberration.chromaticAberration = 0;
	}

	public void Update()
	{
		if (!active) return;

		// PingPong sweeps from 0 to maxValue and back; at level 2 one sweep takes about 20/72,
		// roughly 0.28 seconds.
		aberration.chromaticAberration = Mathf.PingPong(Time.time * speed, maxValue);
	}
}
