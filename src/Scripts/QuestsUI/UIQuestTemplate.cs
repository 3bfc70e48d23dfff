/*
 * A Button whose name and description texts are filled with localized strings from a quest event's
 * ids.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestTemplate : Button
{
    public UIText questName;
    public UIText questDescription;

    public void Init(QuestEventData quest)
    {
        questName.text = Localization.LocalizationManager.GetText(quest.locNameId);
        questDescription.text = Localization.LocalizationManager.GetText(quest.locDescId);
    }
}
