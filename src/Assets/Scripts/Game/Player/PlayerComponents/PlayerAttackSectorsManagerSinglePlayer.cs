/*
 * Tracks sector occupancy as a plain count per sector and ignores the enemy guid, so it cannot
 * tell enemies apart. It keeps the base class's no-op multiplayer hooks. The search logic matches
 * the networked manager but compares counts.
 */
using UnityEngine;

public class PlayerAttackSectorsManagerSinglePlayer : PlayerAttackSectorsManager {
    int[] sectors = new int[SN];
    int[] shuffledSectors = new int[SN];

    public PlayerAttackSectorsManagerSinglePlayer(UnitPlayer player) : base(player) { }

    public override void ReleaseSector(int index, string enemyGuid) {
        if (index < 0) return; //лучше отпустить/взять все же два разных метода, чтобы это не привело к рассинхрону
        if (index > (SN - 1)) return;
        // Releasing an empty sector is floored at zero, so an unmatched release never makes the
        // count negative.
        sectors[index]--;
        if (sectors[index] < 0) sectors[index] = 0;
    }

    public override void TakeSector(int index, string enemyGuid) {
        if (index < 0) return;
        if (index > (SN - 1)) return;
        // Unlike the networked version, taking the same sector twice with one guid counts twice,
        // and lastTakenSector is not updated.
        sectors[index]++;
    }

    public override int GetRandomSafeSector(ThreadRandom tr) {
        // The shuffle buffer is a field that is reused across calls rather than allocated each
        // time.
        for (int i = 0; i < SN; i++) { shuffledSectors[i] = i; }

        ArrayHelper.ShuffleArray(shuffledSectors, tr);
        // Пытаемся найти случайный незанятый сектор.
        for (int i = 0; i < SN; i++) {
            if (sectors[shuffledSectors[i]] == 0) { return shuffledSectors[i]; }
        }

        //Если все сектора заняты полюбому должны что то вернуть
        return shuffledSectors[0];
    }

    public override int GetClosestFreeSafeSector(int currentSector, int playerAttackSector = -1) {
        //Приведение текущего атакующего сектора к границам
        currentSector = Mathf.Clamp(currentSector, 0, SN - 1);

        //Атакующий сектор игрока
        if (playerAttackSector == -1) playerAttackSector = player.input.attackSector;
        //Если всё свободно возвращает текущий
        if ((sectors[currentSector] == 0) && (currentSector != playerAttackSector))
            return currentSector;
        //иначе идет поиск свбодных
        int prevSector, nextSector;
        // This is the same outward search as the networked manager: it alternates next and
        // previous with wrap-around, skips the player's attack sector, and returns the first empty
        // sector, else the least occupied one seen. For example, current 0 checks 1, 15, 2, 14 and
        // so on.
        int closestFreeSfSector = currentSector;
        for (int i = 1; i <= SN / 2; i++) {
            nextSector = currentSector + i;
            if (nextSector > SN - 1) nextSector -= SN;
            if (nextSector != playerAttackSector) {
                if (sectors[nextSector] == 0) { return nextSector; }
                if (sectors[nextSector] < sectors[closestFreeSfSector]) closestFreeSfSector = nextSector;
            }

            prevSector = currentSector - i;
            if (prevSector < 0) prevSector += SN;
            if (prevSector != playerAttackSector) {
                if (sectors[prevSector] == 0) { return prevSector; }
                if (sectors[prevSector] < sectors[closestFreeSfSector]) closestFreeSfSector = prevSector;
            }
        }
        return closestFreeSfSector;
    }
}
