using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Red vignette over the screen when the player is hit; each hit adds to it and it fades out.
/// </summary>
public class UIDamageVignette : MonoBehaviour
{
	public static UIDamageVignette Inst { get; private set; }

	public Image vignette;
	[Tooltip("Прозрачность, добавляемая одним попаданием")]
	public float alphaPerHit = 0.35f;
	public float maxAlpha = 0.8f;
	[Tooltip("Скорость исчезновения (альфа в секунду)")]
	public float fadeSpeed = 0.8f;

	private float alpha;

	void Awake()
	{
		Inst = this;
		Apply();
	}

	void OnDestroy()
	{
		if (Inst == this)
		{
			Inst = null;
		}
	}

	public void AddColor()
	{
		alpha = Mathf.Min(maxAlpha, alpha + alphaPerHit);
		Apply();
	}

	public void Clear()
	{
		alpha = 0;
		Apply();
	}

	void Update()
	{
		if (alpha <= 0)
		{
			return;
		}
		alpha = Mathf.Max(0, alpha - fadeSpeed * Time.deltaTime);
		Apply();
	}

	private void Apply()
	{
		if (vignette == null)
		{
			return;
		}
		var color = vignette.color;
		color.a = alpha;
		vignette.color = color;
		vignette.enabled = alpha > 0;
	}
}
