/*
 * Storage resources view whose Init receives the storage resources and leaves the view unchanged.
 */
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class UIStorageResourcesView : MonoBehaviour
{
	public void Init(StorageResources res)
	{
	}
}
