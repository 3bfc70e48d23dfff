using UnityEngine;
/*
 * Класс, сдвигающий надписи в табло со светодиодной лентой
 * Алгоритм:
 * 1) Узнаем ширину панели и ширину самой первой надписи
 * 2) Заполняем весь экран надписями, прибавляя ширину каждой последующей надписи
 * 3) По достижении определенной границы, первая надпись удаляется, и в конец
 * цепочки добавляется новая надпись
 */
public class LEDDisplay : MonoBehaviour
{
    [Tooltip("Промежуток между соседними надписями")]
    public float phraseGap = 0.5f;
    [Tooltip("Скорость движения")]
    public float moveSpeed = 1f;

    protected bool isInit = false;
    protected bool isActive = true;
    // Ширина панели
    protected float panelWidth;
    // Ширина одной надписи
    protected float phraseWidth;
    // Сколько всего надписей
    protected int phraseCount;
    // Массив всех надписей
    protected GameObject[] phrases;

    protected float yPos;
    protected string instanceName;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Guarded so that a subclass or a second caller can run it early without building the phrase
    /// chain twice.
    /// </summary>
    protected virtual void Init()
    {
        if (isInit)
            return;

        isInit = true;
        InitPhrases();
    }

    void Update()
    {
        if (!isActive)
            return;

        // If no "LEDs" child was found, phraseCount stays zero and nothing moves.
        for (int i = 0; i < phraseCount; i++)
        {
            float xPos = phrases[i].transform.localPosition.x;
            xPos -= moveSpeed * Time.deltaTime;
            phrases[i].transform.localPosition = new Vector2(xPos, yPos);

            // Если самая первая надпись ушла на полную ширину за пределы панели, удаляем ее и добавляем новую в конец
            if (i == 0 && xPos <= -(panelWidth / 2f + phraseWidth / 2f))
            {
                // The head is destroyed before the shift, and the new tail is cloned from the one
                // before it (Length - 2). This needs at least two phrases.
                Destroy(phrases[0]);
                ArrayHelper.ShiftLeft(phrases);
                phrases[phrases.Length - 1] = AddPhrase(phrases[phrases.Length - 2]);
            }
        }
    }

    /// <summary>
    /// Показывает/скрывает табло
    /// </summary>
    /// <param name="state">Новое состояние табло</param>
    public void TurnOn(bool state)
    {
        isActive = state;
        // Before Init only the flag is stored; the phrases are created later.
        if (phrases == null)
            return;
        foreach (var phrase in phrases)
        {
            phrase.SetActive(state);
        }
    }

    // Инициализация фраз
    protected void InitPhrases()
    {
        Transform phrase1Transform = transform.Find("LEDs");
        // Without an "LEDs" child, phrases stays null and the display stays empty.
        if (phrase1Transform == null) return;
        GameObject phrase1 = phrase1Transform.gameObject; // Известная первая фраза
        instanceName = phrase1.name;

        // Requires a SpriteMask with a sprite on this object; its width is used as the visible
        // panel width.
        SpriteMask panel = GetComponent<SpriteMask>();
        panelWidth = panel.sprite.bounds.size.x;
        yPos = phrase1.transform.localPosition.y;

        SpriteRenderer phrase1Renderer = phrase1.GetComponentInChildren<SpriteRenderer>();

        // Ширину надписи берем от ее текстуры
        phraseWidth = phrase1Renderer.sprite.bounds.size.x;
        // Сколько фраз может уместиться на панели
        phraseCount = Mathf.CeilToInt((panelWidth - phraseGap) / (phraseWidth + phraseGap)) + 1;
        phrases = new GameObject[phraseCount];

        for (int i = 0; i < phraseCount; i++)
        {
            if (i == 0)
            {
                phrases[0] = phrase1;
            }
            else
            {
                phrases[i] = AddPhrase(i > 0 ? phrases[i - 1] : phrase1);
            }
        }
    }

    // Добавляет новую фразу вслед за предыдущей
    protected GameObject AddPhrase(GameObject prevPhrase)
    {
        GameObject phrase = Instantiate(prevPhrase);
        phrase.name = instanceName;
        // Parented with local values kept, so the next line positions it relative to the panel
        // rather than the world.
        phrase.transform.SetParent(transform, false);
        phrase.transform.localPosition = new Vector2(prevPhrase.transform.localPosition.x + phraseWidth + phraseGap, yPos);
        return phrase;
    }
}
