/*
 * Asset holding an item data array, created from the MissionConfig/ItemList editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName="ItemList", menuName="MissionConfig/ItemList")]
public class ItemsList : ScriptableObject
{
    public ItemData[] items;
}
