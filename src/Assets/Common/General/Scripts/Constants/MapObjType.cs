/// <summary>
/// Map object categories; None is zero, so an unset field holds None.
/// </summary>
public enum MapObjType { None, NotMapped, RemotePlayer, Shop, InfoShop, Chest, Pickable, Quest, Checkpoint, Altar, Building }
