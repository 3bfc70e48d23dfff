/*
 * Intelligence pickup: using it credits amount for the local player, then OnPickedUp shows a
 * bubble, raises the zone counter, plays sound and particles, may destroy the object and, in
 * multiplayer, reports the pick for the current room. The picked flag lets these effects run once
 * and hides the outline afterwards. AmountWithPerkInfluence only feeds the bubble and outline
 * text; ItemActionManager and the zone counter receive amount itself.
 */
using Core;
using Localization;
using UnityEngine;

public class Intelligence : PickableObject
{
    public Sprite[] sprites = new Sprite[4];

    [Header("Настройки Intelligence")] 
    public int amount;
    [SerializeField] private SpriteRenderer spriteRenderer;
    private const int ParticleLifeTime = 5;

    /// <summary>
    /// Scales amount by the intelligence-drop perk multiplier when the profile has one, truncating
    /// toward zero: amount 7 with 1.5 gives 10.5, shown as 10.
    /// </summary>
    public int AmountWithPerkInfluence
    {
        get
        {
            float value;
            if (PlayerProfileController.Profile.perksSaveData.TryGetPerkMultiplier(UnitStat.IntelligenceDropMultiplayer, out value)) 
                return (int)(amount * value);
            else
                return amount;
        }
    }   

    /// <summary>
    /// With a ThreadRandom the guid is drawn from it and so follows its seed; otherwise a new
    /// random Guid is used.
    /// </summary>
    public void Initialize(string id = null, ThreadRandom random = null)
    {
        Type = PickableItemData.TypeItem.Intelligence;
        if (random != null)
            guid = random.SeededGuid();
        else
            guid = System.Guid.NewGuid();
        outline.color = Color.yellow;
    }

    public override void Use(UnitPlayer player)
    {
        // Only the locally controlled player credits and picks up the item here.
        if (!player.IsControlledLocally) return;
        ItemActionManager.AddIntelligence(amount);
        OnPickedUp();
    }

    public override void OnPickedUp(bool destroyPicked = true)
    {
        if (picked) return;
        string intelligenceText = LocalizationManager.GetText(1136);
        Camera cam = Camera.main;

        ZoneManager.Instance.IncreaseIntelligenceCounter(amount);
        GameUIMessages.DisplayBubbleText(AmountWithPerkInfluence.ToString() + " " + intelligenceText, gameObject.transform.position, cam);
        SoundManager.Instance.GetAudioSource().SetClip(pickUpSounds).SetType(Sounds.AudioType.SFX).SetPosition(transform.position).Play();

        var pickup = Instantiate(pickUpParticles, transform.position, Quaternion.identity);
        var col = pickup.GetComponent<ParticleSystem>().main;
        col.startColor = Color.yellow;
        Destroy(pickup, ParticleLifeTime);

        if (destroyPicked)
        {
            Destroy(gameObject);
            MiniMap.Instance.RemoveObject(gameObject.transform);
        }

        if (ZoneManager.IsMultiplayer)
        {
            Room room = ZoneManager.Instance.actualLocation as Room;
            if (room != null)
            {
                PUN2Controller.Instance.RaiseEvent(PUN2CustomEvents.ObjPicked, new ObjLocation(guid, room.Number));
            }
        }
        picked = true;
    }

    public override void ShowOutline(bool isShow)
    {
        if (picked) return;
        outline.SetActive(isShow, LocalizationManager.GetText(1136) + ": " + AmountWithPerkInfluence.ToString());
    }
}
