/*
 * Storage filter entry that also turns extra highlight images on or off with its bright state.
 */
using UnityEngine.UI;

public class UIStorageFilterItem : UIRecipiesFilterItem
{
	public Image[] additionalSelectGraphics;

	public override void SetBright(bool b)
	{
		base.SetBright(b);
		Image[] array = additionalSelectGraphics;
		foreach (Image image in array)
		{
			image.enabled = b;
		}
	}
}
