/*
 * Base spell asset whose factory returns null; subclasses return their own runtime spell.
 */
using UnityEngine;

public class SpellData : ScriptableObject
{
    public virtual NewSpell GetSpellInstance( UnitEnemy enemy )
    {
        return null;
    }
}
