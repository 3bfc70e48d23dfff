/*
 * Marks a parasite attachment point on the player. It works out whether the parasite is mirrored
 * from the slot's side and the sign of the player's skeleton X scale. KillParasite kills a
 * parasite under an occupied slot unless it is mid-jump.
 */
using UnityEngine;

public class ParasiteSlot : MonoBehaviour {
    [Tooltip("Ориентация слота")]
    public Direction2 dir;
    [HideInInspector]
    public bool       isOccupied;

    private UnitPlayer player;

    private void Start() {
        // Flip and flippedDir read this reference, so they need Start to have run first.
        player = GetComponentInParent<UnitPlayer>();
    }

    /// <summary>
    /// проверка необходимости зеркального отображения паразита
    /// </summary>
    public bool Flip {
        get {
            bool isFlip = player.skeletAnim.Skeleton.ScaleX < 0f;
            return dir == Direction2.Left && isFlip || dir == Direction2.Right && !isFlip;
        }
    }

    public Direction2 flippedDir {
        get {
            if (player.skeletAnim.Skeleton.ScaleX < 0f) {
                return dir == Direction2.Left ? Direction2.Right : Direction2.Left;
            }

            return dir;
        }
    }

    public bool KillParasite() {
        if (!isOccupied) return false;
        IParasite p = GetComponentInChildren<IParasite>();
        if (p != null && !p.isJumping) {
            p.Kill();
            return true;
        }

        return false;
    }
}
