/*
 * On enable, startPoint is reparented to this object's grandparent and placed at this object's
 * position, so it no longer follows this object.
 */
using UnityEngine;

public class WitchTeleportEffect : MonoBehaviour
{
	public Transform startPoint;

	public ParticleSystem particles;

	private void OnEnable()
	{
		startPoint.transform.SetParent(base.transform.parent.parent);
		startPoint.transform.position = base.transform.position;
		SetParticlesEmission(active: true);
	}

	private void OnDisable()
	{
		SetParticlesEmission(active: false);
	}

	private void SetParticlesEmission(bool active)
	{
		ParticleSystem.EmissionModule emission = particles.emission;
		emission.enabled = active;
	}
}
