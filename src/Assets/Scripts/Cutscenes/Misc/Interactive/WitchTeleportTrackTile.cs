/*
 * Pooled trail tile that fades its sprite to transparent over fadeTime and returns to the pool
 * after timeToLive. The first unit on activateLayer touching it, by enter or stay, gets every
 * effect once per activation.
 */
using System.Collections;
using UnityEngine;

public class WitchTeleportTrackTile : MonoBehaviour
{
	[Tooltip("Время жизни сегмента")]
	public float timeToLive;

	[Tooltip("Время пропадания")]
	public float fadeTime;

	[Tooltip("Список эффектов, накладываемых при срабатывании")]
	public EffectContainer[] effects;

	[Tooltip("Маска для активации ловушки")]
	public LayerMask activateLayer;

	private SpriteRenderer sr;

	private bool damageSet;

	private Unit affectedUnit;

	private void OnEnable()
	{
		if (sr == null)
		{
			sr = GetComponent<SpriteRenderer>();
		}
		sr.color = Color.white;
		// Keeps the fade inside the lifetime. For example, fadeTime 2 with timeToLive 1 becomes 2.
		if (fadeTime > timeToLive)
		{
			timeToLive = fadeTime;
		}
		StartCoroutine(TTLTimer());
		StartCoroutine(FadeOut());
		damageSet = false;
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator TTLTimer()
	{
		yield return new WaitForSeconds(timeToLive);
		ZoneManager.Instance.ZoneObjectPool.ReturnObject(base.gameObject);
	}

	private IEnumerator FadeOut()
	{
		float time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			if (time >= fadeTime)
			{
				break;
			}
			float num = time / fadeTime;
			sr.color = new Color(1f, 1f, 1f, 1f - num);
			yield return null;
		}
		sr.color = new Color(1f, 1f, 1f, 0f);
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (!damageSet && CheckCollider(collider))
		{
			SetDamage();
		}
	}

	private void OnTriggerStay2D(Collider2D collider)
	{
		if (!damageSet && CheckCollider(collider))
		{
			SetDamage();
		}
	}

	private bool CheckCollider(Collider2D collider)
	{
		int layer = collider.gameObject.layer;
		// Passes only when the layer bit is already in the mask.
		if (activateLayer != (activateLayer.value | (1 << layer)))
		{
			return false;
		}
		// Searched in parents so child colliders count. If no Unit is found, damageSet stays false
		// and later stay contacts retry.
		affectedUnit = collider.GetComponentInParent<Unit>();
		return true;
	}

	private void SetDamage()
	{
		if (!(affectedUnit == null))
		{
			damageSet = true;
			EffectContainer[] array = effects;
			foreach (EffectContainer effectContainer in array)
			{
				affectedUnit.SetEffect(effectContainer.effectFactory.GetEffect(), base.transform.position);
			}
		}
	}
}
