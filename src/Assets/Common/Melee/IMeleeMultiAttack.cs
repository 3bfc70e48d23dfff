/*
 * Read-only integer chances for common, uncommon and super melee attacks.
 */
using UnityEngine;

public interface IMeleeMultiAttack
{
    int CommonAttackChance { get;  }
    int UncommonAttackChance { get; }
    int SuperAttackChance { get;  }
}
