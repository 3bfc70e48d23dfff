/*
 * One row in the quest list. Init shows the quest's localized name, Track passes the stored quest
 * to the profile, and selecting the row tells the quest screen singleton which entry is current.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Localization;
using TMPro;
public class UIQuestEntry : UIButton
{
    public GameObject questDescriptionPrefab;

    public UIText questName;

    private QuestEventData _questEventData;

    public QuestEventData QuestEventData => _questEventData;
    private UIQuestScreen QuestScreenInst => UIQuestScreen.inst;

    public void Init(QuestEventData questData)
    {
        // A null quest leaves any earlier data and name in place.
        if(questData == null)
        {
            return;
        }

        _questEventData = questData;

        questName.text = LocalizationManager.GetText(_questEventData.locNameId);
    }

    public void Track()
    {
        PlayerProfileController.TrackQuest(_questEventData);
    }

    public override void OnSelect(BaseEventData eventData)
    {
		base.OnSelect(eventData);
        QuestScreenInst.SelectQuestEntry(this);
	}
}
