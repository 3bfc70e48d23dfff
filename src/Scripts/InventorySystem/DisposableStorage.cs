using UnityEngine;

/// <summary>
/// A one-time access to the base storage found in a zone (a checkpoint on the minimap): using it opens the storage
/// screen; once that screen is closed the storage is spent and hides (also when a saved zone is restored).
/// </summary>
public class DisposableStorage : MonoBehaviour, IInteractiveItem
{
    public InputKeyHighlighterActivator keyHint;
    public SpriteOutline outline;

    public bool isActivate { get; set; }

    public Vector3 position => transform.position;

    public void Use(UnitPlayer player)
    {
        if (isActivate || !player.IsControlledLocally)
        {
            return;
        }
        UIStorage.OnCloseWindow -= OnStorageClosed;
        UIStorage.OnCloseWindow += OnStorageClosed;
        GameplayUIManager.Inst.Show(UIScreenName.Storage);
    }

    private void OnStorageClosed()
    {
        UIStorage.OnCloseWindow -= OnStorageClosed;
        isActivate = true;
        CheckHide();
    }

    /// <summary>
    /// Hides the storage when it was used.
    /// </summary>
    public void CheckHide()
    {
        if (!isActivate)
        {
            return;
        }
        ShowInputHint(false);
        ShowOutline(false);
        if (MiniMap.Instance != null)
        {
            MiniMap.Instance.RemoveObject(transform);
        }
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        UIStorage.OnCloseWindow -= OnStorageClosed;
    }

    public void ShowInputHint(bool isShow)
    {
        if (keyHint != null)
        {
            keyHint.SetActive(isShow && !isActivate);
        }
    }

    public void ShowOutline(bool isShow)
    {
        if (outline != null)
        {
            outline.SetActive(isShow && !isActivate);
        }
    }
}
