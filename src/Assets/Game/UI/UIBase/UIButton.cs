using UnityEngine.UI;

/// <summary>
/// Button of the game's interface; list items (quests, perks, recipe filters) derive from it to react to selection.
/// </summary>
public class UIButton : Button
{
}
