/*
 * Shows the localized name of the tracked quest and hides the view when none is tracked; Init
 * subscribes once to quest-tracking changes, then shows the profile's current quest.
 */
using Localization;
using UnityEngine;

/// <summary>
/// Name of the tracked quest on the battle HUD.
/// </summary>
public class UIQuestsPanel : MonoBehaviour
{
	public GameObject view;
	public UIText questName;

	private bool isSubscribed;

	public void Init()
	{
		// Stops a second subscription when Init runs again.
		if (!isSubscribed)
		{
			isSubscribed = true;
			PlayerProfileController.OnQuestTracked += ShowQuest;
		}

		var profile = PlayerProfileController.Profile;
		ShowQuest(profile != null ? profile.trackedQuest : null);
	}

	private void ShowQuest(QuestEventData quest)
	{
		if (view != null)
		{
			view.SetActive(quest != null);
		}
		if (quest != null && questName != null)
		{
			questName.SetText(LocalizationManager.GetText(quest.locNameId));
		}
	}

	void OnDestroy()
	{
		if (isSubscribed)
		{
			PlayerProfileController.OnQuestTracked -= ShowQuest;
		}
	}
}
