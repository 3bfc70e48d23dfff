using System.Collections;
using UnityEngine;

/// <summary>
/// Writes the text of a comics inscription letter by letter: after <see cref="delay"/> seconds the whole text
/// appears in <see cref="duration"/> seconds (real time: comics pause the game).
/// </summary>
public class InscriptionSelfWriter : MonoBehaviour
{
    public string textToWrite;
    public float delay;
    public float duration;

    private ComicsContentInscription inscription;

    void Start()
    {
        inscription = GetComponentInChildren<ComicsContentInscription>();
        StartCoroutine(Write());
    }

    private IEnumerator Write()
    {
        string text = textToWrite ?? string.Empty;
        SetText(string.Empty);

        if (delay > 0)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        float time = 0;
        while (duration > 0 && time < duration)
        {
            int letters = Mathf.Clamp(Mathf.FloorToInt(text.Length * time / duration), 0, text.Length);
            SetText(text.Substring(0, letters));
            yield return null;
            time += Time.unscaledDeltaTime;
        }

        SetText(text);
    }

    private void SetText(string text)
    {
        if (inscription != null)
        {
            inscription.SetText(text);
        }
    }
}
