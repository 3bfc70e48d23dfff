/*
 * A chest whose Use first runs lockEvent; on success it hides the padlock and opens through
 * Chest.Use with the stored player, and on failure it flashes red.
 */
using UnityEngine;
using GamePlayEvents;

public class ChestLock : Chest, GamePlayEvents.ISuccessfulQuestEvent, GamePlayEvents.IFailedQuestEvent
{
    public GamePlayEvents.QuestInventoryEvent lockEvent;
    public SpriteRenderer padlockSpriteView;

    UnitPlayer player;

    public override void Use(UnitPlayer player)
    {
        this.player = player;
        lockEvent.Run(this); 
    }

    public void OnSuccessfulQuestEvent()
    {
        padlockSpriteView.enabled = false;
        base.Use(player);
    }

    public void OnFailedQuestEvent()
    {
        ShowLocked();
    }
}
