/*
 * Info panel beside the world map that shows the selected zone's localized name and quest name.
 * FillPanel with a null zone hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWorldMapPanel : MonoBehaviour
{
    public UIText zoneName;
    public UIText questName1;
    public UIText questName2;
    public UIText questName3;

    private List<UIText> _questsNames;
    private const int noQuestsLocID = 818;

    private List<ZoneConfig> cachedZones = new List<ZoneConfig>();

    private void Awake()
    {
        // The three quest labels are gathered in Awake so they can be indexed by position.
        _questsNames = new List<UIText>()
        {
            questName1,
            questName2,
            questName3
        };
    }

    public void FillPanel(ZoneConfigResource zone, List<QuestEventData> quests)
    {
        gameObject.SetActive(zone != null);

        if (zone == null)
        {
            return;
        }

        zoneName.text = Localization.LocalizationManager.GetText(zone.idLocName);
        UpdateQuestNames(quests);
    }

    private void UpdateQuestNames(List<QuestEventData> quests)
    {
        // Only the first label is filled. It shows the first quest's name, or the text for
        // noQuestsLocID when the list is empty; the list must be non-null.
        for (int i = 0; i < 1; i++)
        {
            UIText questName = _questsNames[i];
            if (i < quests.Count)
            {
                questName.text = Localization.LocalizationManager.GetText(quests[i].locNameId);
            }
            else
            {
                questName.text = i < 1 ? Localization.LocalizationManager.GetText(noQuestsLocID) : "";
            }
        }
    }
}
