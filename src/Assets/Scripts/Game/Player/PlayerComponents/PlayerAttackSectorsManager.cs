/*
 * Defines the contract for tracking which of 16 sectors around the player are occupied by enemies.
 * Subclasses store the occupancy. The Vector3 overloads turn a direction into a sector index with
 * AngleHelper.GetAngle16Sector and then forward it to the index overloads.
 */
using UnityEngine;

//16 секторов вокруг головы игрока для атаки энемиков
public abstract class PlayerAttackSectorsManager {
    protected       UnitPlayer player;
    protected const int        SN = 16; //Sectors number   - количество секторов с которорыми мы работаем (8 в одну сторону 8 в другую итого 16 по 22.5 градусов)
    /// <summary>
    /// Not written by this base class; a subclass sets it when a sector is taken.
    /// </summary>
    public int lastTakenSector;

    public PlayerAttackSectorsManager(UnitPlayer player) {
        this.player = player;
    }

    public abstract void ReleaseSector(int    index, string enemyGuid);

    public void ReleaseSector(Vector3 direction, string enemyGuid) {
        int direction16Sector = AngleHelper.GetAngle16Sector(direction);
        ReleaseSector(direction16Sector, enemyGuid);
    }

    public abstract void TakeSector(int    index, string enemyGuid);

    public void TakeSector(Vector3 direction, string enemyGuid) {
        int direction16Sector = AngleHelper.GetAngle16Sector(direction);
        TakeSector(direction16Sector, enemyGuid);
    }

    public abstract int GetRandomSafeSector(ThreadRandom tr);

    public abstract int GetClosestFreeSafeSector(int currentSector, int playerAttackSector);

    //Мульитплеер методы
    public virtual void ResetSectorsTakenByEnemy(string enemyGuid) {
        
    }

    /// <summary>
    /// These multiplayer hooks do nothing here, and GetSectorsTakenByEnemy returns an empty array,
    /// unless a subclass overrides them.
    /// </summary>
    public virtual void ImportSectorsTakenByEnemy(string enemyGuid, int[] sectorIdxs) {
        
    }

    public virtual int[] GetSectorsTakenByEnemy(string enemyGuid) {
        return new int[0];
    }
}
