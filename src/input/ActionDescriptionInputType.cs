using System;

/// <summary>
/// Actions whose key is described on screen (key hints). The first ones are interface actions
/// (InterfaceActionsKeys), the others the player's (PlayerActionKey).
/// </summary>
[Serializable]
public enum ActionDescriptionInputType
{
	Action1,
	Action2,
	Addition,
	Back,
	MoveLeft,
	FireLeft,
	Reload,
	UseItem,
	Spell1,
	Spell2,
	Spell3,
	Inventory,
	Quests,
	Map,
	WorldMap,
	Help,
	ZoomIn,
	ZoomOut,
	Legend
}
