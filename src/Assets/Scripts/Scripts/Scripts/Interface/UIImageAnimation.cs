/*
 * Plays a looping flipbook on the attached Image, advancing one sprite every timeDelay real
 * seconds and optionally raising OnFinishAnimation each time the sequence wraps to the first
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIImageAnimation: MonoBehaviour
{
    public Sprite[] sprites;
    public float timeDelay;

    private Image _renderer;
    private int currentSprite = 0;
    private float lastTime;

    public bool isRandomStartIndex;
    public bool isCallFinishAnimation;
    public UnityEvent OnFinishAnimation;

    void Start()
    {
        currentSprite = 0;
        if(isRandomStartIndex){
            currentSprite = Random.Range(0, sprites.Length);
        }
        lastTime = Time.realtimeSinceStartup;
        _renderer = GetComponent<Image>();
        _renderer.sprite = sprites[currentSprite];
    }

    void Update()
    {
        // Only one sprite advances per Update, so a timeDelay shorter than a frame plays at frame
        // rate; with timeDelay 0.1 it shows about ten sprites per second.
        if (lastTime + timeDelay > Time.realtimeSinceStartup)
        {
            return;
        }
        currentSprite++;
        lastTime = Time.realtimeSinceStartup;
        if (currentSprite >= sprites.Length)
        {
            currentSprite = 0;
            if (isCallFinishAnimation)
            {
                OnFinishAnimation.Invoke();
            }
        } // Reset flipbook

        _renderer.sprite = sprites[currentSprite];
    }
}
