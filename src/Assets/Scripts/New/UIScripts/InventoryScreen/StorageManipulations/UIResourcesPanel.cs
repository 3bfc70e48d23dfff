/*
 * Fills a fixed pool of resource slots from the current storage's resources and hooks the player's
 * money and intelligence change events. Init removes each handler before adding it, so calling
 * Init repeatedly never stacks subscriptions.
 */
using InventorySystem;
using UnityEngine;

public class UIResourcesPanel : MonoBehaviour
{
    public UIStorageResource[] pool;
	public void Init()
    {
        var ply = PlayerManager.instancePlayer;
        ply.resources.OnChangeMoney -= UpdateMoney;
        ply.resources.OnChangeMoney += UpdateMoney;
        ply.resources.OnChangeIntelligence -= UpdateIntelligence;
        ply.resources.OnChangeIntelligence += UpdateIntelligence;
        UpdateMoney(ply.resources.Money);
        UpdateMoney(ply.resources.Intelligence);
        InitResourcesList();
    }

    private void InitResourcesList()
    {
        StorageInventory currentStorageInv = PlayerInventoryManager.GetCurrentStorageInventory();
        StorageResource[] resources = currentStorageInv.GetResources().GetAllResources();

        // When the storage holds more resources than there are pool slots, an error is logged and
        // only the first pool.Length resources are shown.
        if (resources.Length > pool.Length)
        {
            Debug.LogError($"Resource templates pool is too small ({pool.Length})");
        }

        for (int i = 0; i < pool.Length; i++)
        {
            var resourceSlot = pool[i];
            // Slots past the end of the resource list are hidden. For example, with 5 slots and 3
            // resources, slots 3 and 4 are deactivated.
            if (i >= resources.Length)
            {
                resourceSlot.gameObject.SetActive(false);
            }
            else
            {
                var resource = resources[i];
                resourceSlot.Init(resource);
            }
        }
    }

    void UpdateMoney(int money)
    {
	}

	void UpdateIntelligence(int intelligence)
	{
	}
}
