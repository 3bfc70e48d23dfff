using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Магическое снаряжение двери.
/// Появляется в случайном месте на двери (в рамках размеров).
/// </summary>
public class DoorSpell : MonoBehaviour
{
    private Door door;
    private DoorTentacle[] tentacles;
    /// <summary>
    /// One name is picked per enable, and each must match a prefab under Resources/Doors.
    /// </summary>
    private static string[] elementPrefabNames = new string[] { "Mouth", "Eyes" };
    private DoorSpellElement doorSpellElement;

    public const float alpha = 0.5f; // Прозрачность спелла - одна для всех, в т.ч. для подземелья

    private const float maxAnimationDelay = 2f;
    /// <summary>
    /// DoorTentacle times all of its fades and scalings by fadeInTime, so changing this also
    /// changes how fast they vanish.
    /// </summary>
    public const float fadeInTime = 0.5f;
    public const float fadeOutTime = 0.5f;
    private const float elementMinBottomShift = 0.5f; // Минимальный сдвиг картинки вверх


    private void Awake()
    {
        door = GetComponentInParent<Door>();
        // Collected once here; AnimateTentacles shuffles this array in place, so the order changes
        // on each enable.
        tentacles = GetComponentsInChildren<DoorTentacle>();
    }

    private void OnEnable()
    {
        // Корутину запускаем только если комната с дверью — с игроком, иначе нельзя считать размер спрайта
        if (door.props.room == null || !door.props.room.HasPlayer)
            return;

        // AnimateTentacles reads tentacles[0], so the door needs at least one DoorTentacle child.
        StartCoroutine(AnimateTentacles());

        // Добавляем случайный элемент из элементов спелла (рот или глаз)
        string elementPrefabName = elementPrefabNames[ UnityEngine.Random.Range(0, elementPrefabNames.Length) ];
        GameObject newElement = Instantiate(Resources.Load<GameObject>("Doors/" + elementPrefabName));
        // Parenting before localPosition is set makes the shift below relative to the spell.
        newElement.transform.parent = transform;

        // После того как выбрали из префабом другую картинку (другого размера), определяем её размер
        Vector2 elementSize = newElement.GetComponent<SpriteRenderer>().bounds.size;

        // Переворачивать по горизонтали тут не будем, т.к. рот и глаз — симметричные

        // 2. Ищем положение элементов спелла на двери: расчитываем сами от верхней границе, от левой и правой границ устанавливает Unity
        float shiftY;
        float shiftX;

        // Поднимать элемент не менее, чем на 0.5 
        float minShiftUp = DoorSpell.elementMinBottomShift;
        // Example: with an element 1 unit tall the centre lands in [1.0, 9.5], so the bottom edge
        // is at least 0.5 up and the top at most 10.
        shiftY = UnityEngine.Random.Range(elementSize.y / 2 + minShiftUp, 10f - elementSize.y / 2);

        if (door.props.orientation == DoorOrientation.Top || door.props.orientation == DoorOrientation.Bottom)
        {
            // Example: width 4 and an element 1 wide gives x in [0.5, 3.5], which keeps the
            // element inside the door.
            shiftX = UnityEngine.Random.Range(elementSize.x / 2, door.props.width - elementSize.x / 2);
        }
        else // Left or right
        {
            // Side doors use a fixed span of 2 units instead of props.width.
            shiftX = UnityEngine.Random.Range(elementSize.x / 2, 2 - elementSize.x / 2);
        }

        newElement.transform.localPosition = new Vector2(shiftX, shiftY);

        // Kept so RemoveSpell can play its die animation; it stays null when OnEnable returned
        // early.
        doorSpellElement = newElement.GetComponent<DoorSpellElement>();
    }

    private IEnumerator AnimateTentacles()
    {
        yield return new WaitForEndOfFrame(); // ждём, пока Door проставит нам length и width

        // Перемешиваем щупальца
        ArrayHelper.ShuffleArray<DoorTentacle>(tentacles);

        // Первое и самое активное щупальце — сразу
        tentacles[0].StartAnimation();

        // Остальные щупальца — с рандомной задержкой
        for (int i = 1; i < tentacles.Length; i++)
        {
            // Each delay falls between 0 and maxAnimationDelay seconds.
            tentacles[i].StartAnimationDelayed(UnityEngine.Random.Range(0f, maxAnimationDelay));
        }
    }

    /// <summary>
    /// Убрать магическую дверь
    /// </summary>
    /// <param name="callback">вызывается когда действительно убрали</param>
    public void RemoveSpell(DoorSpellVanishCallback callback)
    {
        // сразу, без задержек
        for (int i = 0; i < tentacles.Length; i++)
        {
            tentacles[i].Vanish();
        }
        
		if (doorSpellElement != null)
			doorSpellElement.Disappear();

        // В редакторе не вызываем callback на двери, иначе он вернёт дверь на место
        if (!isActiveAndEnabled)
            return;

        // Запускаем таймер отката.
        // Не выполняем код после первого кадра, чтоб сначала загрузилась новая сцена и стала видна часть неубранных щупальцев
        StartCoroutine(FadeOutCallbackTimer(callback));
    }

    private IEnumerator FadeOutCallbackTimer(DoorSpellVanishCallback callback)
    {
        // The callback fires once, after fadeOutTime; if the GameObject is deactivated first, the
        // coroutine stops and the callback never runs.
        yield return new WaitForSeconds(fadeOutTime);
        callback();
    }

}
