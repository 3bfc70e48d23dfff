/*
 * Destroys its object once both animation-ended callbacks have run, in either order. Each callback
 * hides its own sprite, and OnEnable resets both flags.
 */
using UnityEngine;

public class WitchSpellEffect : MonoBehaviour
{
	public SpriteRenderer magicExplSprite;

	public SpriteRenderer magicSphereSprite;

	private bool explEnded;

	private bool sphereEnded;

	private void OnEnable()
	{
		explEnded = false;
		sphereEnded = false;
	}

	private void Update()
	{
		if (explEnded && sphereEnded)
		{
			Object.Destroy(base.gameObject);
		}
	}

	public void OnMagicExplosionAnimationEnded()
	{
		explEnded = true;
		magicExplSprite.enabled = false;
	}

	public void OnMagicSphereAnimationEnded()
	{
		sphereEnded = true;
		magicSphereSprite.enabled = false;
	}
}
