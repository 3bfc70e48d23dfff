/*
 * LightningStrike sets the animator's "Lightning" flag; OnStrike shows the flash light, StrikeEnd
 * clears both, and disabling hides the light.
 */
using UnityEngine;

public class WindowLightningHelper : MonoBehaviour
{
	public Animator animator;

	public GameObject flashLight;

	public void LightningStrike()
	{
		animator.SetBool("Lightning", value: true);
	}

	private void OnStrike()
	{
		flashLight.SetActive(value: true);
	}

	private void StrikeEnd()
	{
		animator.SetBool("Lightning", value: false);
		flashLight.SetActive(value: false);
	}

	private void OnDisable()
	{
		flashLight.SetActive(value: false);
	}
}
