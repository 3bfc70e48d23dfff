/*
 * Money pickup following the same flow as the intelligence pickup: Use credits amount for the
 * local player, and OnPickedUp, guarded by picked, shows a perk-scaled bubble, raises the zone
 * money counter, plays sound and yellow particles, optionally destroys the object and reports the
 * pick in multiplayer rooms. Initialize also chooses the world icon from amount.
 */
using Core;
using Localization;
using UnityEngine;

public class Money : PickableObject
{
    public Sprite[] icons = new Sprite[5];
    /// <summary>
    /// Minimum amount for the icon at the same index.
    /// </summary>
    private readonly int[] iconThresholds = { 1, 10, 100, 1000, 5000 };
    [Header("Настройки Money")] 
    public int amount;
    private const int ParticleLifeTime = 5;

    public int AmountWithPerkInfluence
    {
        get
        {
            float value;
            // Truncating cast: amount 5 with multiplier 1.3 gives 6.5, displayed as 6.
            if (PlayerProfileController.Profile.perksSaveData.TryGetPerkMultiplier(UnitStat.MoneyDropMultiplayer, out value)) 
                return (int)(amount * value);
            else
                return amount;
        }
    }

    public void Initialize(string id = null, ThreadRandom random = null)
    {
        Type = PickableItemData.TypeItem.Money;
        if (random != null) guid = random.SeededGuid();
        else
        guid = System.Guid.NewGuid();
        outline.color = Color.yellow;
        InitIco();
    }

    /// <summary>
    /// Scans from the largest threshold down and takes the first one amount reaches: 250 skips 5000
    /// and 1000 and uses icons[2]; amounts below 1 match none and leave the sprite unchanged.
    /// </summary>
    private void InitIco()
    {
        var spriteRenderer = mainRend as SpriteRenderer;
        for (int i = icons.Length - 1; i >= 0; i--)
        {
            if (amount >= iconThresholds[i])
            {
                spriteRenderer.sprite = icons[i];
                break;
            }
        }
    }

    public override void Use(UnitPlayer player)
    {
        if (!player.IsControlledLocally) return;
        ItemActionManager.AddMoney(amount);
        OnPickedUp();
    }

    public override void OnPickedUp(bool destroyPicked = true)
    {
        if (picked) return;
        string money = LocalizationManager.GetText(59);
        Camera cam = Camera.main;

        ZoneManager.Instance.IncreaseMoneyCounter(amount);
        GameUIMessages.DisplayBubbleText(AmountWithPerkInfluence.ToString() + " " + money, gameObject.transform.position, cam);
        SoundManager.Instance.GetAudioSource().SetClip(pickUpSounds).SetType(Sounds.AudioType.SFX).SetPosition(transform.position).Play();

        var pickup = Instantiate(pickUpParticles, transform.position, Quaternion.identity);
        var col = pickup.GetComponent<ParticleSystem>().main;
        col.startColor = Color.yellow;
        Destroy(pickup, ParticleLifeTime);

        if (destroyPicked)
        {
            // Unity defers Destroy to the end of the frame, so gameObject.transform is still
            // readable for the minimap removal below.
            Destroy(gameObject);
            MiniMap.Instance.RemoveObject(gameObject.transform);
        }

        if (ZoneManager.IsMultiplayer)
        {
            Room room = ZoneManager.Instance.actualLocation as Room;
            if (room != null)
            {
                // Sent only when the current location is a Room, carrying this object's guid and
                // the room number.
                PUN2Controller.Instance.RaiseEvent(PUN2CustomEvents.ObjPicked, new ObjLocation(guid, room.Number));
            }
        }
        picked = true;
    }

    public override void ShowOutline(bool isShow)
    {
        if (picked) return;
        // Outline label is a dollar sign followed by the perk-scaled amount.
        outline.SetActive(isShow, "$" + AmountWithPerkInfluence.ToString());
    }
}
