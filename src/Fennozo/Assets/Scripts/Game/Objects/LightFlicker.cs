using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class LightFlicker : MonoBehaviour
{
    private UnityEngine.Experimental.Rendering.Universal.Light2D dLight;

    [Tooltip("Макс. дрожание светимости, %")]
    [Range(0, 100)]
    public int maxVariance = 30;
    [Tooltip("Макс. время смены светимости, сек")]
    public float maxFlickerTime = 0.2f;
    [Tooltip("Дрожание центра (заставляет тени от большого огня, типа костра, колебаться)")]
    public bool positionFlicker = false;
    [Tooltip("Макс. дрожание центра, юнитов")]
    public float maxPositionFlicker = 0.125f;

    private float startIntensity;
    private Vector2 startPos;
    private float time = 0f; // Текущее время
    private float timeWaitNext = 0f; // Сколько ждать до смены светимости

    void Start()
    {
        dLight = GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        startIntensity = dLight.intensity;
        startPos = transform.localPosition;
        // Flickers once immediately so the first wait time is random rather than zero.
        Flicker();
    }

    void Update()
    {
        time += Time.deltaTime;

        if (time >= timeWaitNext)
        {
            Flicker();
        }
    }

    private void Flicker()
    {
        float maxVar = maxVariance / 100f;
        // Intensity lands in start * (1 ± maxVariance%). With 30 and start 2, the range is 1.4 to
        // 2.6.
        dLight.intensity = Random.Range(-maxVar, maxVar) * startIntensity + startIntensity;
        if (positionFlicker)
        {
            var flick = Random.Range(-maxPositionFlicker, maxPositionFlicker);
            // The same offset is applied to x and y, so the centre only moves along a diagonal.
            transform.localPosition = new Vector2(startPos.x + flick, startPos.y + flick);
        }

        time = 0f;
        // Each change waits a new random time of up to maxFlickerTime.
        timeWaitNext = Random.Range(0f, maxFlickerTime);
    }
}
