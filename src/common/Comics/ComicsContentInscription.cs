/*
 * Gives a placed comics inscription a cached RectTransform, which the interactor reads back when
 * it saves layout. It also sets the text of its first UIText child, which is looked up once and
 * then cached.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class ComicsContentInscription : MonoBehaviour
{
    private RectTransform _rTrans;
    private UIText _text;
    
    public void SetText(string answrText)
    {
        Text.text = answrText;
    }

    public RectTransform RectTrans 
    {
        get
        {
            if (_rTrans == null)
            {
                _rTrans = GetComponent<RectTransform>();
            }

            return _rTrans;
        }
    }

    private UIText Text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponentInChildren<UIText>();
            }
            return _text;
        }
    }
}
