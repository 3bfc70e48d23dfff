/*
 * Hover-target Selectable for a resource entry that opens a description popup. The header is
 * localized text looked up by nameId. The body is the current label text, enlarged and centered
 * with TextMeshPro rich-text tags. ParentTransform is set in Start to the nearest CanvasScaler
 * ancestor, and rTransform is also set there, so WorldCorners needs Start to have run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Localization;

public class UIResourcePopupItem : Selectable, ICanShowPopup
{
    [SerializeField] public UIText text;
    [SerializeField] public int nameId;
    private RectTransform rTransform;
    /// <summary>
    /// Reused buffer: each WorldCorners read refills and returns this same four-element array.
    /// </summary>
    private Vector3[] corners = new Vector3[4];
    public Selectable Selectable { get => this; }
    public GameObject GameObject { get => this.gameObject; }
    public Transform ParentTransform { get; private set; }
    /// <summary>
    /// This item never carries item data; its getter returns null.
    /// </summary>
    public ItemData Data { get => null; }
    public Vector3[] WorldCorners { get 
        {
            rTransform.GetWorldCorners(corners);
            return corners;
        }
    }
	public string HeaderText => LocalizationManager.GetText(nameId);
	public string DescriptionText => $"<size=+10><align=center>{text.text}</align></size>";

	protected override void Start()
    {
        base.Start();
        ParentTransform = GetComponentInParent<CanvasScaler>().transform;
        rTransform = GetComponent<RectTransform>();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Entering shows the popup for this item, and exiting hides it again through the same
        // manager.
        UISlotDescriptionPopupManager.inst.ShowFastViewportNormal(this);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        UISlotDescriptionPopupManager.inst.Hide(this);
    }
}
