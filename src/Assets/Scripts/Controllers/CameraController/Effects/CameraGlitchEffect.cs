/*
 * Drives a glitch filter's glitch and noise strengths: Start sets random strengths and an end
 * time, and Update zeroes them each frame once Time.time has reached that time.
 */
using UnityEngine;

public class CameraGlitchEffect
{
	private CameraFilterPack_FX_Glitch3 glitch;
	private float endTime;

	public CameraGlitchEffect(CameraFilterPack_FX_Glitch3 glitch)
	{
		this.glitch = glitch;
		Stop();
	}

	public void Start(float time)
	{
		endTime = Time.time + time;
		glitch._Glitch = Random.Range(0.2f, 0.35f);
		glitch._Noise = Random.Range(0.2f, 0.3f);
	}

	public void Stop()
	{
		glitch._Glitch = 0;
		glitch._Noise = 0;
	}

	public void Update()
	{
		if (Time.time < endTime)
		{
			return;
		}
		Stop();
	}
}
