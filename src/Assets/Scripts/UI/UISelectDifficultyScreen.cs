using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Choice of the difficulty of a new story (part of the create-character screen): a button per difficulty; the chosen
/// one is marked and kept in <see cref="currentSelectDifficulty"/> for the new profile.
/// </summary>
public class UISelectDifficultyScreen : MonoBehaviour
{
    [Serializable]
    public class DifficultyItem
    {
        public GameDifficultyType difficulty;
        public Button button;
        [Tooltip("Отметка выбранной сложности")]
        public GameObject selectedMark;
    }

    /// <summary>
    /// Static, so the choice outlives this component and is shared by every instance. It starts at
    /// Normal.
    /// </summary>
    public static GameDifficultyType currentSelectDifficulty = GameDifficultyType.Normal;

    public List<DifficultyItem> items = new List<DifficultyItem>();
    [Tooltip("Название выбранной сложности")]
    public UIText difficultyName;

    void Awake()
    {
        foreach (var item in items)
        {
            // Local copy so each listener captures its own item's difficulty.
            var difficulty = item.difficulty;
            // An item without a button is only shown and cannot be selected.
            if (item.button != null)
            {
                item.button.onClick.AddListener(() => SelectDifficulty(difficulty));
            }
        }
    }

    void OnEnable()
    {
        // Redrawn on every enable, because the static choice may have changed while the component
        // was disabled.
        ApplyView();
    }

    public void SelectDifficulty(GameDifficultyType difficulty)
    {
        currentSelectDifficulty = difficulty;
        ApplyView();
    }

    private void ApplyView()
    {
        foreach (var item in items)
        {
            if (item.selectedMark != null)
            {
                // Every mark whose difficulty equals the choice is shown, and all others are
                // hidden.
                item.selectedMark.SetActive(item.difficulty == currentSelectDifficulty);
            }
        }
        if (difficultyName != null)
        {
            difficultyName.SetText(LocalizationManager.GetText(LocalizationInterfaceText.GetDifficultyType(currentSelectDifficulty)));
        }
    }
}
