/*
 * Drives an animated fill bar with "current/max" text for one stat. Both setters funnel into
 * HardChangeCurrentAmount. For a max of 0 or less it hides the canvas. Otherwise it shows the
 * canvas, records the start fill and time, sets the target to current / max, and lets Update lerp
 * the fill over timeChangeFilling seconds. For example, 50 of 100 with the bar at 1 animates to
 * 0.5 over 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatFlaskManager : MonoBehaviour
{
    public float timeChangeFilling = 0.2f;
    public Image fillBar;
    public UIText text;
    public Canvas canvas;

    protected float valueLimit;
    protected float currentValue;
    protected float targetFillValue;
    protected float startFillValue;
    protected float startTimeFilling;
    protected bool isChanging;
    protected bool hided;

    public void ChangeMaxAmount(float newMaxValue)
    {
        valueLimit = newMaxValue;
        targetFillValue = currentValue / valueLimit;
        HardChangeCurrentAmount(currentValue);
    }

    public void ChangeCurrentAmount(float newValue)
    {
        currentValue = newValue;
        HardChangeCurrentAmount(currentValue);
    }

	public void ForceVisualUpdate()
	{
		fillBar.fillAmount = targetFillValue;
	}

	private void HardChangeCurrentAmount(float newValue)
    {
        // The flag is re-read from the canvas because other code, such as a subclass's SetActive,
        // can toggle the canvas directly.
        hided = !canvas.enabled;
        if (valueLimit <= 0)
        {
            Hide();
            return;
        }
        if (hided)
        {
            Show();
        }

        currentValue = newValue;

        startTimeFilling = Time.time;
        startFillValue = fillBar.fillAmount;
        targetFillValue = newValue / valueLimit;
        isChanging = true;
        UpdateText();
    }

    protected virtual void UpdateText()
    {
        if (text != null)
        {
            // Both numbers are rounded up, so 12.1 of 100 shows "13/100".
            text.text = Mathf.CeilToInt(currentValue).ToString() + "/" + Mathf.CeilToInt(valueLimit).ToString();
        }
        
    }

    void Update()
    {
        if (!isChanging)
            return;

        if (fillBar.fillAmount == targetFillValue)
        {
            isChanging = false;
            return;
        }

        // Lerp clamps its factor at 1, so once timeChangeFilling has passed the fill equals the
        // target and the next frame clears isChanging. Time.time is scaled, so the animation
        // freezes at time scale 0.
        fillBar.fillAmount = Mathf.Lerp(startFillValue, targetFillValue, (Time.time - startTimeFilling) / this.timeChangeFilling);
    }

    protected virtual void Hide()
    {
        hided = true;
        canvas.enabled = false;
    }

    protected virtual void Show()
    {
        hided = false;
        canvas.enabled = true;
    }
}
