/*
 * Oxygen flask that shows its value as an mm:ss countdown and can be hard-hidden. SetActive(false)
 * sets hidedStrong, which turns Show into a no-op, so stat changes cannot reveal the canvas until
 * SetActive(true). It starts hard-hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIOxygenEffect : StatFlaskManager
{
    public Color normalColor;
    public Color warningColor;

    bool hidedStrong = true;
    
        public Image[] frames;

    public void SetActive(bool active)
    {
        hidedStrong = !active;
        hided = hidedStrong;
        canvas.enabled = active;
    }

    protected override void UpdateText()
    {
        if (text != null)
        {
            System.TimeSpan time = System.TimeSpan.FromSeconds(currentValue);
            text.text = time.ToString(@"mm\:ss");

            // Under 60 seconds it switches to warning colors. For example, 59.5 shows "00:59" in
            // red with warningColor frames.
            SetColors(currentValue < 60f);
        }

    }
    protected override void Show()
    {
        if (hidedStrong)
        {
            return;
        }

        base.Show();
    }

    void SetColors(bool warning)
    {
        foreach (var f in frames)
        {
            f.color = warning ? warningColor : normalColor;
        }

        text.color = warning ? Color.red : Color.white;
    }
}
