/*
 * Rebalances item probabilities in a weighted group as they are edited in the inspector.
 * AdjustGroup compares the items with a hidden snapshot of their last probabilities. It finds the
 * first item that changed and asks PercentHelper to adjust all the others, then takes a new
 * snapshot so the next call can detect the next edit.
 */
#pragma warning disable 0649
using System;
using UnityEngine;

[Serializable]
public class GameObjectGroup
{
	[Range(0,100)]
	public int probability = 100;
	public GameObjectListPosition[] items;

	[SerializeField, HideInInspector]
	private int[] savedPercents;

	public void AdjustGroup()
	{
		if (items == null || items.Length == 0)
		{
			UpdateSavedValues();
			return;
		}

		// A lone item is forced to 100.
		if (items.Length == 1)
		{
			if (items[0].probability != 100)
			{
				items[0].probability = 100;
				UpdateSavedValues();
			}
			return;
		}

		// When items were added or removed, indexes no longer line up with the snapshot, so all
		// items are adjusted together.
		if (items.Length != savedPercents.Length)
		{
			PercentHelper.AdjustItems(items);
			UpdateSavedValues();
			return;
		}

		// Only the first differing index is treated as the edited item; with no difference nothing
		// is adjusted.
		var changedItemIndex = GetChangedItemIndex();
		if (changedItemIndex < 0) return;
		PercentHelper.AdjustItemsExcept(items, changedItemIndex);
		UpdateSavedValues();
	}

	private void UpdateSavedValues()
	{
		if (items == null || items.Length == 0)
		{
			savedPercents = new int[0];
			return;
		}

		savedPercents = new int[items.Length];
		for (var i = 0; i < items.Length; i++)
		{
			savedPercents[i] = items[i].probability;
		}
	}
	private int GetChangedItemIndex()
	{
		for (var i = 0; i < items.Length; i++)
		{
			if (items[i].probability != savedPercents[i])
				return i;
		}
		return -1;
	}
}

/// <summary>
/// A prefab entry that carries its own selection probability.
/// </summary>
[Serializable]
public class GameObjectListPosition : ListPoint
{
	public GameObject item;
}

[Serializable]
public class ListPoint
{
	[Range(0, 100)]
	public int probability;
}
