/*
 * Replaces a placeholder with a chest prefab picked at random among chests of the requested
 * rarity. It copies the placeholder's transform, parent and room, then deactivates the
 * placeholder.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomChest : MonoBehaviour
{
    public List<Chest> chests;
    public bool autoHeight = true;

    /// <summary>
    /// Returns null and leaves the placeholder active when no chest has the requested rarity.
    /// </summary>
    public Chest Initialize(RarityType type, ThreadRandom random)
    {
        var selectedchests = chests.FindAll(x => x.type == type).ToArray();
        if (selectedchests == null || selectedchests.Length < 1)
        {
            return null;
        }

        return SpawnChest(selectedchests[random.Range(0, selectedchests.Length)]);
    }

    private Chest SpawnChest(Chest chest)
    {
        var go = chest.gameObject;
        var ri = GetComponent<RoomItem>();

        var item = Instantiate(go, transform.position, transform.rotation);
        item.transform.localScale = transform.localScale;
        item.transform.parent = transform.parent;

        if(autoHeight)
        {
            var sr = item.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                var itemPos = item.transform.position;
                // Depth comes from the sprite's pivot height in units, negated: a pivot of 16 px
                // at 32 pixels per unit gives z = -0.5.
                itemPos.z = (sr.sprite.pivot.y / sr.sprite.pixelsPerUnit) * -1;
                item.transform.position = itemPos.SnapToPixel();
            }
        }

        var itemRoom = item.GetComponent<RoomItem>();
        if (itemRoom != null)
        {
            // Reads the placeholder's RoomItem, so the placeholder needs one whenever the spawned
            // chest has one.
            itemRoom.room = ri.room;
        }

        var hchest =  item.GetComponent<Chest>();

        gameObject.SetActive(false);
        return hchest;
    }
}
