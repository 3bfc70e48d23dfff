using UnityEngine;

/// <summary>
/// Элемент спелла (глаз или рот), который появляется на двери когда её запирают.
/// </summary>
public class DoorSpellElement : MonoBehaviour
{
	const string animTriggerDie = "Die";
	private Animator anim;
	
	private void Awake() 
	{
		anim = GetComponent<Animator>();
	}

	// На случай, если объект был убран раньше анимации
	private void OnDisable()
	{
		// Because it is destroyed on disable, an element is never reused, and each DoorSpell
		// enable creates a fresh one.
		Destroy(gameObject);
	}

	public void Disappear()
	{
		PlayDieAnimation();
	}
	
	private void PlayDieAnimation()
	{
		if (anim != null)
		{
			anim.SetTrigger(animTriggerDie);
		}
	}
}
