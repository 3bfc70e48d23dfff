/*
 * Declares lists of altars and used pickable items; RegisterAltar takes an altar and leaves both
 * lists untouched.
 */
using System.Collections.Generic;
using Sounds;
using UnityEngine;

public class AltarManager : MonoBehaviour
{
    private List<Altar> altars;
    private List<PickableObject> usedItems;

    public void RegisterAltar(Altar a)
    {

    }
}
