// Stand-in for TextMeshPro's TMP_InputField (TMPro): the entered text (shown in textComponent), whether the field
// takes input (ActivateInputField / DeactivateInputField, and as TMP's on being selected, a click selecting it, until
// deselected) and the caret position. While it takes input, the characters typed in a frame (Input.inputString) go
// in at the caret.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] string m_Text = "";

        bool m_AllowInput;
        int m_CaretPosition;

        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                m_CaretPosition = Mathf.Min(m_CaretPosition, m_Text.Length);
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }

        public void ActivateInputField()
        {
            if (m_TextComponent == null || !IsActive() || !IsInteractable()) return;
            m_AllowInput = true;
        }

        public void DeactivateInputField() => m_AllowInput = false;

        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

        void LateUpdate()
        {
            string typed = Input.inputString;
            if (!m_AllowInput || typed.Length == 0) return;
            int caret = m_CaretPosition;
            text = m_Text.Insert(caret, typed);
            m_CaretPosition = caret + typed.Length;
        }

        public void MoveTextEnd(bool shift) => m_CaretPosition = m_Text.Length;
        public void MoveToEndOfLine(bool shift, bool ctrl)
        {
            int nl = m_Text.IndexOf('\n', m_CaretPosition);
            m_CaretPosition = nl < 0 ? m_Text.Length : nl;
        }
    }
}
