/*
 * Keeps the font of the Text component matched to the current language, applying it on enable and
 * on every language change until disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
	[RequireComponent(typeof(Text))]
	public class UIFont : MonoBehaviour
	{
		private Text text;

		private void OnEnable()
		{
			LocalizationManager.OnChangeLanguage += SetFont;
			SetFont();
		}
		private void OnDisable()
		{
			LocalizationManager.OnChangeLanguage -= SetFont;
		}

		public void SetFont()
		{
			// Fetched once and then cached; RequireComponent ensures a Text exists.
			if (text == null)
			{
				text = GetComponent<Text>();
			}
			text.font = FontsHelper.GetFont(LocalizationManager.currentLanguage);
		}
	}
}
