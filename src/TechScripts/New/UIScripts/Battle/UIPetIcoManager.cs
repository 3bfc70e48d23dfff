/*
 * Pet status HUD for the Professor character. On a summon it shows the pet's health and a
 * countdown of its time to live. When the pet dies it switches to a cooldown countdown, and it
 * hides itself once the countdown reaches zero. Init waits until the player is installed. For any
 * other character it hides and then reruns on every player change until a Professor appears.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPetIcoManager : MonoBehaviour
{
    const string ttlString = "за пета";
    const string cdString = "cooldown";

    public UIText timer;
    public UIText text;
    public CanvasGroup canvas;
    Professor prof;
    UnitPet pet;

    float timeLeft;

    bool active;

    bool cooldown;

    void Awake()
    {
        PlayerManager.OnPlayerInstalled += Init;
    }

    void Update()
    {
        if (!active)
            return;
            
        // Counts down with scaled delta time, so the timer pauses when the time scale is 0.
        if (timeLeft > 0f)
        {
            timeLeft -= Time.deltaTime;
            UpdateText();
        }
        else
        {
            if (active)
            {
                SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        PlayerManager.OnPlayerInstalled -= Init;
        PlayerManager.OnPlayerChanged -= Init;
        if (prof != null)
        {
            prof.OnPetSummoned -= OnPetSummoned;
        }
    }

    void Init()
    {
        PlayerManager.OnPlayerInstalled -= Init;
        if (PlayerProfileController.CurrentCharacter != CharacterType.Professor)
        {
            SetActive(false);
            PlayerManager.OnPlayerChanged -= Init;
            PlayerManager.OnPlayerChanged += Init;
            return;
        }

        prof = PlayerManager.instancePlayer as Professor;
        if (prof != null)
        {
            // Only a Professor instance gets the summon handler; a failed cast leaves the HUD
            // inactive.
            prof.OnPetSummoned += OnPetSummoned;
        }
    }

    void OnPetSummoned( UnitPet pet)
    {
        text.text = ttlString;
        timeLeft = pet.statsManager.GetStatTotalValue(UnitStat.TimeToLive);
        cooldown = false;
        this.pet = pet;
        UpdateText();
        SetActive(true);
        // Each summoned pet gets its own death subscription, which switches the HUD to cooldown
        // mode.
        pet.OnDie += OnPetDied;
    }

    void UpdateText()
    {
        if (!cooldown)
		{
            // Health values are cast to int, which truncates, so 12.9 shows as 12. This line reads
            // the pet stored by OnPetSummoned.
            text.text = ((int)pet.statsManager.GetStatTotalValue(UnitStat.Health)).ToString() + "/" + ((int)pet.statsManager.GetStatTotalValue(UnitStat.HealthLimit)).ToString();
        }
        TimeSpan time = TimeSpan.FromSeconds(timeLeft);
        timer.text = time.ToString(@"mm\:ss");
    }

    void SetActive(bool active)
    {
        this.active = active;
        // Hides with alpha 0 rather than deactivating, so Update keeps running on this object.
        this.canvas.alpha = active ? 1 : 0;
    }

    void OnPetDied()
    {
        text.text = cdString;
        timeLeft = prof.petCooldownTime;
        cooldown = true;
        SetActive(true);
        UpdateText();
    }
}
