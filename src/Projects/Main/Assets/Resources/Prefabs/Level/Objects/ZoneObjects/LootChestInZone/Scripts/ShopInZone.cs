/*
 * Keeps a shop's rolled stock in the zone and opens the shop screen with it. Stock is first rolled
 * when GamePlayStateManager reports that gameplay is initialized. It is rerolled each time the
 * timer runs out, or when the shop is opened with nothing left. InitRandom must have set random
 * before the first roll.
 */
using InventorySystem;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShopInZone : MonoBehaviour, IUsePredictableRandom
{
    [Header("Настройки магазина")]
    public ShopSettings settings;
    [Tooltip("Таймер реролла, в минутах")]
    [Range(1,60)]
    public float rerollTimer = 10;
    [Tooltip("Название")]
    public int nameLocId = 10021;
    public bool infoShop;


    SlotItem[] currentItems;

    bool initialized;
    float nextRerollTime;
    ThreadRandom random;

    void Awake()
    {
        // Init unsubscribes itself, so the first roll happens once.
        GamePlayStateManager.OnGamePlayIsInitialize += Init;
    }

    public void InitRandom()
    {
        random = new ThreadRandom();
    }

    void Update()
    {
        if (!initialized)
            return;
        
        if (Time.time >= nextRerollTime)
        {
            RollItems();
        }
    }

    void Init()
    {
        GamePlayStateManager.OnGamePlayIsInitialize -= Init;
        RollItems();
        initialized = true;
    }

    

    void CheckSoldOut()
    {
        
        // Rerolls when no item has an amount above zero, which includes an empty or null array.
        if (currentItems != null)
            foreach (var item in currentItems)
            {
                if (item.amount > 0)
                    return;
            }
        
        RollItems();
        return;

    }

    void RollItems()
    {
        currentItems = ShopUtility.GetItemsForShopInstance(settings, random);
        // rerollTimer is in minutes, so 10 schedules the next reroll 600 seconds of game time
        // later.
        nextRerollTime = Time.time + rerollTimer * 60;
    }

    public void OpenShopWindow()
    {
        CheckSoldOut();
        
         UIShopScreenArgs args = new UIShopScreenArgs(
             settings,
             currentItems,
             nextRerollTime,
            
             UIScreenName.Battle,
             nameLocId,
             infoShop
         );
        GameplayUIManager.Inst.Show(UIScreenName.Shop, args);
    }
}
