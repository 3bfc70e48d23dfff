/*
 * Initialize swaps this placeholder for an instance of one randomly chosen prefab, copying its
 * position, rotation, local scale and parent, and hands over the RoomItem room. It then
 * deactivates the placeholder; a null entry only logs a warning and leaves the placeholder active.
 */
using UnityEngine;

public class RandomTrap : MonoBehaviour {
    public GameObject[] itemList;
    
    public void Initialize()
    {
        // This RoomItem is read whenever the spawned prefab has one, so the placeholder needs it
        // in that case.
        RoomItem roomItem = GetComponent<RoomItem>();
  
        // Int Range excludes the upper bound, so every list index can be picked.
        int number = Random.Range(0, itemList.Length);
        GameObject o = itemList[number];

        if(o == null)
        {
            Debug.LogWarning($"Prefab #{number} is null in RandomItem \"{name}\"");
            return;
        }

        GameObject itemPrefab = Instantiate(
            o,
            transform.position,
            transform.rotation
            );
        itemPrefab.transform.localScale = transform.localScale;

        itemPrefab.transform.parent = transform.parent;

        RoomItem roomItemChild = itemPrefab.GetComponent<RoomItem>();
        if (roomItemChild != null) roomItemChild.room = roomItem.room;


        gameObject.SetActive(false);
    }
}
