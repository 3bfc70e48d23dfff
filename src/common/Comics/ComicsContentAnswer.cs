/*
 * Drives one clickable answer on a comics page. Mouse enter and exit go through the parent
 * ComicsContentInteractor, which keeps the selected index, while Select only changes button focus
 * and text colour using UIComicsWindow's colours. A click plays a UI sound, and OnClick hands the
 * answer to the interactor to be used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

[RequireComponent(typeof(UIButtonWithEvents))]
public class ComicsContentAnswer : MonoBehaviour
{
    private RectTransform _rTrans;
    
	public RectTransform RectTrans
	{
		get => !_rTrans ? _rTrans = GetComponent<RectTransform>() : _rTrans;
	}
	
    public bool IsSelected => _isSelected;
    /// <summary>
    /// Reads the cached _butt field directly, so it relies on Awake having already filled it
    /// through Butt.
    /// </summary>
    public bool IsInteractable => _butt.interactable;

    private ComicsContentInteractor _interactor;
    private UIButtonWithEvents _butt;
    private UIText _text;
    private bool _isSelected;

    private ComicsContentInteractor Interactor => !_interactor ? _interactor = GetComponentInParent<ComicsContentInteractor>() : _interactor;
    private UIButtonWithEvents Butt => !_butt ? _butt = GetComponent<UIButtonWithEvents>() : _butt;
    private UIText Text => !_text ? _text = GetComponentInChildren<UIText>() : _text;
    
    public void SetText(string answrText)
    {
        Text.text = answrText;
    }
    
    public void Select(bool state)
    {
        // In edit mode nothing changes, not even _isSelected.
        if (!Application.isPlaying) return;
        
        _isSelected = state;
        var uiComicsWindow = UIComicsWindow.inst;
        
        if (state)
        {
            Butt.Select();
            Text.color = uiComicsWindow.selAnswClr;
        }
        else
        {
            // Clears whatever object the EventSystem has selected, not only this button.
            EventSystem.current.SetSelectedGameObject(null);
            Text.color = uiComicsWindow.disAnswClr;
        }
    }
    
    public void OnClick()
    {
        Interactor.SelectAnswerWithMouseClick(this);
    }


    private void Awake()
    {
        Butt.OnMouseExitEvent += OnMouseExitEvent;
        Butt.OnMouseEnterEvent += OnMouseEnterEvent;
        
        Butt.onClick.AddListener(() =>
        {
            UISoundsManager.Instance.PlayUISound(Sounds.UISoundClipType.Open);
        });
    }

    private void OnDestroy()
    {
        Butt.OnMouseExitEvent -= OnMouseExitEvent;
        Butt.OnMouseEnterEvent -= OnMouseEnterEvent;
    }

    private void OnMouseEnterEvent(UIButtonWithEvents button)
    {
        Interactor.SelectAnswer(this);
        // SelectAnswer gives the button EventSystem focus through Select(true), and this line
        // clears it at once, so the hovered answer is marked only by its text colour.
        EventSystem.current.SetSelectedGameObject(null);
    }

    private void OnMouseExitEvent(UIButtonWithEvents button)
    {
        Interactor.DeselectAllAnswers();
    }
}
