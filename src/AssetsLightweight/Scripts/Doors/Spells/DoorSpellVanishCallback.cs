/// <summary> Called when the spell of a door has vanished (DoorSpell.RemoveSpell) </summary>
public delegate void DoorSpellVanishCallback();
