/*
 * Contract with a read-write integer spell index.
 */
using UnityEngine;

public interface ISpellIndex
{
    int SpellIndex { get; set; }
}
