/*
 * Shows two kinds of messages raised through GameUIMessages events, subscribed only while enabled.
 * Screen messages use pooled BubbleScreen instances, each placed below the previous one while that
 * one is still active. World bubbles are queued, and one coroutine drains the queue for a fixed
 * time, taking pooled TextBubbles and stacking bubbles that arrive close to the previous one.
 * Screen text requested by id is throttled by a minimum delay.
 */
using System.Collections;
using System.Collections.Generic;
using Localization;
using UnityEngine;

public class UIGameMessages : MonoBehaviour
{
    public BubbleScreen screenBubble;
    List<BubbleScreen> bubblesScreen;

    public RectTransform startPositionBubbleScreen;
    public RectTransform disablePositionBubbleScreen;

    Queue<BubbleContainer> bubbleOperations = new Queue<BubbleContainer>();

    const float TypeSpeed = 0.02f;

    public TextBubble bubblePrefab;
    List<TextBubble> bubbles;
    const int bubblesCacheAmount = 10;
    Camera mainCam;
    bool isShowing;

    /// <summary>
    /// Earliest Time.time at which TryDisplayTextWithMinimumDelay shows text again; calls before it
    /// are dropped, not queued.
    /// </summary>
    float nextQueueFreeTime = 0f;

    /// <summary>
    /// A lastPos of zero means no stack is open, and it is reset to zero when a drain pass ends.
    /// </summary>
    float currentStackStartX;
    Vector2 lastPos;
    /// <summary>
    /// Negative, so each stacked bubble sits 0.2 units below the previous one.
    /// </summary>
    const float BubbleHeightAddition = -.2f;
    const float MinGap = .1f;
    const float bubbleStackWidth = 2f;
    const float bubbleStackTTL = 3f;

    const float minimumQueueDelay = 0.5f;
    GameObject bubbleContainer;

    /// <summary>
    /// Recomputed only when BubbleScreen is read, so it holds the count before the new bubble is
    /// activated.
    /// </summary>
    public static int activeBubbleAmount;

    void Awake()
    {
        activeBubbleAmount = 0;
        mainCam = Camera.main;
        CreateBubbleContainer();
        InitBubbles();
    }

    private void OnEnable()
    {
        GameUIMessages.OnDisplayText += DisplayText;
        GameUIMessages.OnDisplayTextInQueue += TryDisplayTextWithMinimumDelay;

        GameUIMessages.OnDisplayBubbleText += DisplayBubbleText;
        GameUIMessages.OnDisplayVFXText += DisplayVFXText;
    }

    private void OnDisable()
    {
        GameUIMessages.OnDisplayText -= DisplayText;
        GameUIMessages.OnDisplayTextInQueue -= TryDisplayTextWithMinimumDelay;

        GameUIMessages.OnDisplayBubbleText -= DisplayBubbleText;
        GameUIMessages.OnDisplayVFXText -= DisplayVFXText;
    }

    public void DisplayText(string text, Color color)
    {
        // Null or empty text shows nothing and leaves lastBubbleScreen unchanged.
        if (string.IsNullOrEmpty(text))
            return;

        var screen = BubbleScreen;
        screen.gameObject.SetActive(true);
        Vector2 startPosition = GetStartPositionForBubble(lastBubbleScreen, startPositionBubbleScreen.anchoredPosition);
        screen.ShowText(text, color, startPosition, disablePositionBubbleScreen.anchoredPosition);
        lastBubbleScreen = screen;
    }

    public void TryDisplayTextWithMinimumDelay(int textId, Color color)
    {
        // With the 0.5 second delay, calls at 1.0, 1.3 and 1.6 seconds show only the first and
        // third.
        if (Time.time > nextQueueFreeTime)
        {
            string text = LocalizationManager.GetText(textId);
            DisplayText(text, color);
            nextQueueFreeTime = Time.time + minimumQueueDelay;
        }
    }

    /// <summary>
    /// Recounts active bubbles, then returns the first inactive pooled BubbleScreen or instantiates
    /// a new one under this transform; callers must activate it, or it is returned again.
    /// </summary>
    private BubbleScreen BubbleScreen
    {
        get
        {
            if (bubblesScreen == null)
            {
                bubblesScreen = new List<BubbleScreen>();
            }

            activeBubbleAmount = 0;
            foreach (var item in bubblesScreen)
            {
                if (item.gameObject.activeSelf)
                {
                    activeBubbleAmount++;
                }
            }

            foreach (var item in bubblesScreen)
            {

                if (!item.gameObject.activeSelf)
                {
                    return item;
                }
            }

            bubblesScreen.Add(Instantiate(screenBubble.gameObject, transform).GetComponent<BubbleScreen>());
            return bubblesScreen[bubblesScreen.Count - 1];
        }
    }

    BubbleScreen lastBubbleScreen;

    /// <summary>
    /// Places the bubble at the active last bubble's y minus its height, and keeps that only if it
    /// lies below the start. Example: start y 0 and a last bubble at y -40 with height 50 give -90.
    /// </summary>
    Vector2 GetStartPositionForBubble(BubbleScreen lastBubble, Vector2 startPosition)
    {
        if (lastBubble == null || !lastBubble.gameObject.activeSelf) return startPosition;

        Vector2 newPosition = new Vector2(startPosition.x, lastBubble.rectTransform.anchoredPosition.y - lastBubble.rectTransform.sizeDelta.y);

        if (newPosition.y < startPosition.y)
            return newPosition;
        else
            return startPosition;
    }

    void InitBubbles()
    {
        bubbles = new List<TextBubble>(bubblesCacheAmount);
        for (int i = 0; i < bubblesCacheAmount; i++)
        {
            GameObject bubbleGO = Instantiate(bubblePrefab.gameObject, bubbleContainer.transform);
            TextBubble tb = bubbleGO.GetComponent<TextBubble>();
            bubbles.Add(tb);
            bubbleGO.SetActive(false);
        }
    }

    public void DisplayBubbleText(string text, Vector3 worldPos, Camera cam)
    {
        // Only queues the bubble; if no drain pass runs, one starts and also picks up later
        // entries.
        bubbleOperations.Enqueue(new BubbleContainer
        {
            text = text, 
            worldPos = worldPos
        });

        if (!isShowing)
        {
            StartCoroutine(DisplayAllBubbles(false, cam));
        }
    }

    public void DisplayBubbleText(string text, Vector3 worldPos, Color color, Camera cam)
    {
        bubbleOperations.Enqueue(new BubbleContainer
        {
            text = text,
            worldPos = worldPos,
            textColor = color
        });

        if (!isShowing)
        {
            // The call that starts a pass fixes isColored for that whole pass, so entries queued
            // during an uncolored pass are shown white even if they carry a color.
            StartCoroutine(DisplayAllBubbles(true, cam));
        }
    }

    /// <summary>
    /// Works like the screen pool, but new instances are returned inactive and callers activate
    /// them.
    /// </summary>
    TextBubble Bubble {
        get
        {
            foreach (var bubble in bubbles)
            {
                if (!bubble.gameObject.activeSelf)
                {
                    return bubble;
                }
            }

            GameObject bubbleGO = Instantiate(bubblePrefab.gameObject, bubbleContainer.transform);
            TextBubble tb = bubbleGO.GetComponent<TextBubble>();
            bubbles.Add(tb);
            bubbleGO.SetActive(false);
            return tb;
        }
    }

    /// <summary>
    /// Runs for bubbleStackTTL seconds from its start and dequeues at most one bubble per frame;
    /// entries still queued when it ends wait for the next DisplayBubbleText call to start a new
    /// pass.
    /// </summary>
    IEnumerator DisplayAllBubbles(bool isColored, Camera cam)
    {
            isShowing = true;

            float startTime = Time.time;

        // This helps to avoid a missing bubble in the beginning
        // when the objects get enqueued but the yield of first DisplayBubbleText coroutine does not return
        // because it waits the frame end and we accidentally switch on a second coroutine before
        yield return null;

        while (true)
        {
            if (Time.time > startTime + bubbleStackTTL)
            {
                break;
            }

            if (bubbleOperations.Count > 0)
            {
             var bubbleContainer = bubbleOperations.Dequeue();
             var bubble = Bubble;
             bubble.gameObject.SetActive(true);

             float yPos;
             float xDiff = Mathf.Abs(currentStackStartX - bubbleContainer.worldPos.x);
             float yDif = Mathf.Abs(lastPos.y - bubbleContainer.worldPos.y);

            // A new stack starts when none is open, when x is more than 2 from the stack's start,
            // or when y differs from the last bubble by more than 0.3. Example: last at y 5, new
            // at y 5.1 within 1 unit of the stack's start x lands at y 4.8.
            if (lastPos == Vector2.zero || xDiff > bubbleStackWidth || yDif > (Mathf.Abs(BubbleHeightAddition) + MinGap))
             {
                yPos = bubbleContainer.worldPos.y;
                currentStackStartX = bubbleContainer.worldPos.x;
             }
             else
             {
                yPos = lastPos.y + BubbleHeightAddition;
             }

             Vector3 pos = new Vector3(bubbleContainer.worldPos.x, yPos, bubbleContainer.worldPos.z);
             bubble.Init(bubbleContainer.text, pos, cam, isColored ? bubbleContainer.textColor : Color.white);

             lastPos = pos;
        }
            yield return null;
        }

            isShowing = false;

            lastPos = Vector2.zero;
    }

    void DisplayVFXText(string text, Color color, Vector3 worldPos, Camera cam)
    {
        DisplayBubbleText(text, worldPos, color, cam);
    }

    /// <summary>
    /// Creates a stretched, full-size RectTransform with its own Canvas as a sibling of this object
    /// at sibling index 3; Awake runs this before InitBubbles, which parents the bubbles under it.
    /// </summary>
    private void CreateBubbleContainer()
    {
        bubbleContainer = new GameObject("BubbleConteiner");
        bubbleContainer.transform.SetParent(transform.parent);
        bubbleContainer.transform.SetSiblingIndex(3);
        var bubbleRT = bubbleContainer.AddComponent<RectTransform>();
        bubbleRT.anchorMin = Vector2.zero;
        bubbleRT.anchorMax = Vector2.one;
        bubbleRT.localPosition = Vector3.zero;
        bubbleRT.sizeDelta = Vector2.zero;
        var bubbleCanvas = bubbleContainer.AddComponent<Canvas>();
        bubbleCanvas.pixelPerfect = false;
        bubbleCanvas.overrideSorting = false;
    }
}
