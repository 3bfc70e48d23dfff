/*
 * Tracks sector occupancy per enemy: each of the 16 sectors keeps a list of enemy guids. This lets
 * one enemy's entries be cleared, exported or re-imported across all sectors at once. Take and
 * release act on a single index, and the search methods treat a sector as free when its list is
 * empty. Import rewrites one enemy's sectors to match a given set.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAttackSectorsManagerNet : PlayerAttackSectorsManager {
    List<string>[] sectors = new List<string>[SN];

    public PlayerAttackSectorsManagerNet(UnitPlayer player) : base(player) {
        for (int i = 0; i < SN; i++) {
            sectors[i] = new List<string>();
        }
    }

    public override void ReleaseSector(int index, string enemyGuid) {
        if (index < 0) return; //лучше отпустить/взять все же два разных метода, чтобы это не привело к рассинхрону
        if (index > (SN - 1)) return;
        // Removing a guid that is not listed leaves the sector unchanged.
        sectors[index].Remove(enemyGuid);
    }

    public override void TakeSector(int index, string enemyGuid) {
        if (index < 0) return;
        if (index > (SN - 1)) return;
        var sec = sectors[index];
        // A guid is listed at most once per sector, so repeated takes do not inflate the count.
        if (!sec.Contains(enemyGuid)) {
            sec.Add(enemyGuid);
            lastTakenSector = index;
        }
    }

    public override int GetRandomSafeSector(ThreadRandom tr) {
        int[] shuffledArr = new int[SN];
        for (int i = 0; i < SN; i++) { shuffledArr[i] = i; }

        ArrayHelper.ShuffleArray(shuffledArr, tr);

        // If the first shuffled sector is empty, it is returned at once. Otherwise the shuffled
        // order is scanned for the first empty sector. If every sector is occupied, the first
        // shuffled index is returned.
        while (sectors[shuffledArr[0]].Count != 0) {
            // Пытаемся найти случайный незанятый сектор.
            for (int i = 0; i < SN; i++) {
                int next = shuffledArr[i];
                if (sectors[next].Count == 0) { return next; }
            }

            //Если все сектора заняты полюбому должны что то вернуть
            return shuffledArr[0];
        }
        return shuffledArr[0];
    }

    public override int GetClosestFreeSafeSector(int currentSector, int playerAttackSector = -1) {
        //Приведение текущего атакующего сектора к границам
        currentSector = Mathf.Clamp(currentSector, 0, SN - 1);

        //Атакующий сектор игрока
        if (playerAttackSector == -1) playerAttackSector = player.input.attackSector;
        //Если всё свободно возвращает текущий
        if ((sectors[currentSector].Count == 0) && (currentSector != playerAttackSector))
            return currentSector;
        //иначе идет поиск свбодных
        int prevSector, nextSector;
        // The search steps outward, checking the next sector and then the previous one with
        // wrap-around: current 15 checks 0 then 14, then 1 then 13. It skips the player's attack
        // sector and returns the first empty sector found. If none is empty, it returns the least
        // occupied sector seen, starting from current.
        int closestFreeSfSector = currentSector;
        for (int i = 1; i <= SN / 2; i++) {
            nextSector = currentSector + i;
            if (nextSector > SN - 1) nextSector -= SN;
            if (nextSector != playerAttackSector) {
                if (sectors[nextSector].Count == 0) { return nextSector; }
                if (sectors[nextSector] .Count < sectors[closestFreeSfSector].Count) closestFreeSfSector = nextSector;
            }

            prevSector = currentSector - i;
            if (prevSector < 0) prevSector += SN;
            if (prevSector != playerAttackSector) {
                if (sectors[prevSector].Count == 0) { return prevSector; }
                if (sectors[prevSector].Count < sectors[closestFreeSfSector].Count) closestFreeSfSector = prevSector;
            }
        }
        return closestFreeSfSector;
    }

    public override void ResetSectorsTakenByEnemy(string enemyGuid) {
        for (int i = 0; i < SN; i++) {
            sectors[i].Remove(enemyGuid);
        }
    }

    public override int[] GetSectorsTakenByEnemy(string enemyGuid) {
        List<int> takenSectors = new List<int>(SN);
        for (int i = 0; i < SN; i++) {
            if (sectors[i].Contains(enemyGuid))
                takenSectors.Add(i);
        }

        // Indices come out in ascending order.
        return takenSectors.ToArray();
    }

    public override void ImportSectorsTakenByEnemy(string enemyGuid, int[] sectorIdxs) {
        for (int i = 0; i < SN; i++) {
            bool shouldBeTaken = false;
            // Duplicate indices in sectorIdxs have no extra effect, and indices outside 0 to 15
            // match no sector.
            for (int s = 0; s < sectorIdxs.Length; s++) {
                if (i == sectorIdxs[s]) {
                    shouldBeTaken = true;
                }
            }

            var importedSector = sectors[i];

            if (importedSector.Contains(enemyGuid)) {
                if (!shouldBeTaken) {
                    importedSector.Remove(enemyGuid);
                }
            }
            else {
                if (shouldBeTaken) { //перед телепортом у назгула был сектор 5, а после 6 - при этом он еще не сделал отпустить сектор 5 самостоятельно
                    importedSector.Add(enemyGuid);
                }
            }
        }
    }
}
