using System;
using System.Collections.Generic;
using GamePlayEvents;
using UnityEngine;

/// <summary>
/// One answer of a comics page: its text, the page it leads to (none: the comics closes), its events and callback
/// (for the comics' subscribers and the object that started the comics), and the place of its view.
/// </summary>
[Serializable]
public class ComicsAnswerData
{
	[Tooltip("Id текста ответа (0 - пустой ответ)")]
	public int answerId;
	[Tooltip("Префаб ответа (нет - стандартный)")]
	public GameObject prefab;

	[Tooltip("Ключ страницы, на которую ведёт ответ (пусто - комикс закрывается)")]
	public string triggeredPageKey;
	[Tooltip("Прервать комикс после ответа (его можно продолжить позже)")]
	public bool breakComics;
	[Tooltip("Имя обратного вызова: подписчикам комикса и объекту, начавшему комикс (IAnswerCallback)")]
	[SerializeField] private string callback;
	[Tooltip("События ответа")]
	public List<GamePlayEvent> gameEvents = new List<GamePlayEvent>();
	[Tooltip("Состояния квестов, при которых ответ доступен")]
	public QuestDepending[] conditions = new QuestDepending[0];

	[Header("Расположение (сохраняется из окна комикса)")]
	public Vector3 position;
	public Vector3 rotation;
	public Rect rect;
	public Vector2 sizeDelta;
	public Vector2 offsetMin;
	public Vector2 offsetMax;

	public string Callback => string.IsNullOrEmpty(callback) ? null : callback;

	public bool HasTriggerPage => !string.IsNullOrEmpty(triggeredPageKey);

	public bool AreConditionsMet()
	{
		return GamePlayEvent.AreQuestDependingsMet(conditions);
	}

	/// <summary> Runs the answer's events for the comics' starter and sends it the callback </summary>
	public void ExecuteAllEvents(object starter)
	{
		if (gameEvents != null)
		{
			foreach (var gameEvent in gameEvents)
			{
				if (gameEvent != null)
				{
					gameEvent.Run(starter);
				}
			}
		}

		if (Callback != null)
		{
			(starter as IAnswerCallback)?.Call(Callback);
		}
	}

	/// <summary> Puts an answer's view where the data says; data with no saved place leaves the prefab's </summary>
	public static void ApplyRectTransformData(RectTransform rTrans, ComicsAnswerData data)
	{
		if (rTrans == null || data == null || data.rect.width <= 0f || data.rect.height <= 0f)
		{
			return;
		}

		rTrans.offsetMin = data.offsetMin;
		rTrans.offsetMax = data.offsetMax;
		rTrans.sizeDelta = data.sizeDelta;
		rTrans.localPosition = data.position;
		rTrans.eulerAngles = data.rotation;
	}
}
