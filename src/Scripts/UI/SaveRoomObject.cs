using InventorySystem;
using UnityEngine;

/// <summary>
/// A base object of the save room (home storage, recycler, printer, perk board, character switch): the OnUse of its
/// reusable UseRoomObjectEventTrigger calls one of these to open its screen of the gameplay UI.
/// </summary>
public class SaveRoomObject : MonoBehaviour
{
    /// <summary> Shows the screen or element of that name (CraftScreen, Intelligence, CharacterSelect...) </summary>
    public void ShowUIElement(string elementName)
    {
        GameplayUIManager.Inst.ShowUIElement(elementName);
    }

    /// <summary> Home storage: the storage screen with the stored items </summary>
    public void ShowStorage()
    {
        OpenStorage(false);
    }

    /// <summary>
    /// Recycler: the resources in the bag go to the storage's resources, and the storage screen shows them on the
    /// recycler's TV until it is closed
    /// </summary>
    public void Recycle()
    {
        PlayerInventoryManager.GetCurrentPlayerInventory(false).PickItemsToStorageResources();
        UIRecycleFrame.Inst.SetActiveFrame(true);
        OpenStorage(true);
        UIStorage.OnCloseWindow -= OnRecycleClosed;
        UIStorage.OnCloseWindow += OnRecycleClosed;
    }

    private void OpenStorage(bool resourcesPanel)
    {
        GameplayUIManager.Inst.Show(UIScreenName.Storage);
        ((UIStorage)GameplayUIManager.Inst.GetScreen(UIScreenName.Storage)).SetResourcesPanelActive(resourcesPanel);
    }

    private void OnRecycleClosed()
    {
        UIStorage.OnCloseWindow -= OnRecycleClosed;
        UIRecycleFrame.Inst.PlayOff(null);
    }

    private void OnDestroy()
    {
        UIStorage.OnCloseWindow -= OnRecycleClosed;
    }
}
