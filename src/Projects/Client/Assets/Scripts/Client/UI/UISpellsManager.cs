/*
 * Keeps three spell icons in step with the current player's spells. When the player raises
 * OnSpellStarted, the matching icon switches to its cooldown sprite and goes back to the default
 * sprite after the cooldown time. PlayerManager events drive setup, so Init runs on first install
 * and on each player change. Each Init re-reads the sprite set from the current character settings
 * and resets all icons. Disabling the player unhooks the spell event and cancels any pending
 * resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpellsManager : MonoBehaviour
{
    public Image skill0Icon;
    public Image skill1Icon;
    public Image skill2Icon;

    /// <summary>
    /// Sprite set of the current character; it is reassigned on each Init and again on each sprite
    /// lookup.
    /// </summary>
    private CharacterSpellsIcons _icons;
    private void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the handlers never outlive this component.
        PlayerManager.OnPlayerInstalled += Init;
        PlayerManager.OnPlayerDisabled += OnPlayerDisabled;
        PlayerManager.OnPlayerChanged += Init;
    }

    void Update()
    {

    }

    private void OnDestroy()
    {
        PlayerManager.OnPlayerInstalled -= Init;
        PlayerManager.OnPlayerDisabled -= OnPlayerDisabled;
        PlayerManager.OnPlayerChanged -= Init;
    }

    private void Init()
    {
        // The install event is only needed for the first setup; later setups arrive through
        // OnPlayerChanged.
        PlayerManager.OnPlayerInstalled -= Init;
        // Removing before adding keeps exactly one subscription when Init runs again for the same
        // player object.
        PlayerManager.instancePlayer.OnSpellStarted -= OnSpellStarted;
        PlayerManager.instancePlayer.OnSpellStarted += OnSpellStarted;

        _icons = PlayerManager.Inst.CurrentCharacterSettings.spellsIconsSettings;

        // The whole panel hides when the character has no default sprite for the first spell.
        gameObject.SetActive(_icons.skill0_default != null);

        SetDefaultIco(0);
        SetDefaultIco(1);
        SetDefaultIco(2);

        // For Veteran the third slot's parent object is hidden; every other character shows it
        // again, which matters after switching away from Veteran.
        if (PlayerManager.Inst.CurrentCharacterSettings.character == CharacterType.Veteran)
        {
            skill2Icon.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            skill2Icon.transform.parent.gameObject.SetActive(true);
        }
    }

    private void OnPlayerDisabled()
    {
        PlayerManager.instancePlayer.OnSpellStarted -= OnSpellStarted;
        // Cancels pending cooldown resets so they do not fire after the player is gone.
        StopAllCoroutines();
    }

    private void SetSprite(Image image, Sprite sprite)
    {
        image.sprite = sprite;
    }

    /// <summary>
    /// Maps spell index 0 to 2 to its icon; any other index gives null.
    /// </summary>
    private Image GetImageBySpellIndex(int idx)
    {
        switch (idx)
        {
            case 0:
                return skill0Icon;
            case 1:
                return skill1Icon;
            case 2:
                return skill2Icon;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns null for an index outside 0 to 2, or for a state other than Default, Cooldown and
    /// Blocked.
    /// </summary>
    private Sprite GetSpriteBySpellAndState(int spell, SpellState state)
    {
        _icons = PlayerManager.Inst.CurrentCharacterSettings.spellsIconsSettings;

        switch (spell)
        {
            case 0:
                switch (state)
                {
                    case SpellState.Default:
                        return _icons.skill0_default;
                    case SpellState.Cooldown:
                        return _icons.skill0_cooldown;
                    case SpellState.Blocked:
                        return _icons.skill0_blocked;
                    default:                      
                        break;
                }
                break;
            case 1:
                switch (state)
                {
                    case SpellState.Default:
                        return _icons.skill1_default;
                    case SpellState.Cooldown:
                        return _icons.skill1_cooldown;
                    case SpellState.Blocked:
                        return _icons.skill1_blocked;
                    default:                       
                        break;
                }
                break;
            case 2:
                switch (state)
                {
                    case SpellState.Default:
                        return _icons.skill2_default;
                    case SpellState.Cooldown:
                        return _icons.skill2_cooldown;
                    case SpellState.Blocked:
                        return _icons.skill2_blocked;
                    default:                      
                        break;
                }
                break;
            default:
                break;
        }
        return null;
    }

    private void SetDefaultIco(int spellIndex)
    {
        Image image = GetImageBySpellIndex(spellIndex);
        Sprite icon = GetSpriteBySpellAndState(spellIndex, SpellState.Default);
        SetSprite(image, icon);
    }
    private void OnSpellStarted(int spellIndex, float cooldownTime)
    {
        Image image = GetImageBySpellIndex(spellIndex);
        Sprite icon = GetSpriteBySpellAndState(spellIndex, SpellState.Cooldown);
        SetSprite(image, icon);

        // Example: a cooldownTime of 3 shows the cooldown sprite now and the default sprite 3
        // seconds later.
        WaitBeforeAction(cooldownTime, () => SetDefaultIco(spellIndex));
    }

    private void WaitBeforeAction(float time, Action callback)
    {
        // Coroutines cannot start on an inactive object, so while the panel is hidden no reset is
        // scheduled and the icon keeps its cooldown sprite until the next Init.
        if (gameObject.activeInHierarchy == false)
            return;

        StartCoroutine(IEWaitBeforeAction(time, callback));
    }
    private IEnumerator IEWaitBeforeAction(float time, Action callback)
    {   
        // WaitForSeconds counts scaled time, so a lowered Time.timeScale stretches the wait.
        yield return new WaitForSeconds(time);
        callback?.Invoke();
        yield return null;
    }
}
