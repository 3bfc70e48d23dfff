using System;
using UnityEngine;

/// <summary>
/// One inscription (text box) of a comics page: its text, place and size, and how it appears (after a delay,
/// written letter by letter).
/// </summary>
[Serializable]
public class ComicsInscriptionData
{
	[Tooltip("Id текста надписи")]
	public int textID;
	[Tooltip("Префаб надписи (нет - стандартный)")]
	public GameObject prefab;

	[SerializeField] private Vector2 anchorMin = new Vector2(0.5f, 0.5f);
	[SerializeField] private Vector2 anchorMax = new Vector2(0.5f, 0.5f);
	[SerializeField] private Vector2 pivot = new Vector2(0.5f, 0.5f);
	public Vector3 position;
	public Vector3 rotation;
	public Rect rect = new Rect(0f, 0f, 400f, 100f);

	[Tooltip("Надпись появляется с задержкой")]
	public bool isDelayed;
	[Tooltip("Задержка появления, с")]
	public float appearingDelay;

	[Tooltip("Текст пишется по буквам")]
	public bool isSelfWriting;
	[Tooltip("Задержка перед началом написания, с")]
	public float selfWritingDelay;
	[Tooltip("Время написания, с")]
	public float selfWritingDuration = 1f;

	public Vector2 AnchorMin => anchorMin;
	public Vector2 AnchorMax => anchorMax;
	public Vector2 Pivot => pivot;
}
