// Stand-in for TextMeshPro's TMP_Dropdown (TMPro): the option list and the chosen value (kept within the options,
// shown in the caption, reported by onValueChanged). Show() builds the open list as Unity does: a copy of the
// template next to it, with one copy of the template's item Toggle per option (its label set, the chosen one on);
// turning an item on chooses it and closes the list.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] TMP_Text m_ItemText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        GameObject m_List;

        public DropdownEvent onValueChanged => m_OnValueChanged;
        public bool IsExpanded => m_List != null;

        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (m_Options.Count == 0) v = 0;
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) m_Options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            if (m_Template == null) { Debug.LogError("The dropdown template is not assigned.", this); return; }

            var list = Instantiate(m_Template.gameObject, m_Template.parent, false);
            list.name = "Dropdown List";
            list.SetActive(true);
            var itemToggle = list.GetComponentInChildren<Toggle>(true);
            if (itemToggle == null) { Destroy(list); Debug.LogError("The dropdown template has no item Toggle.", this); return; }
            var item = itemToggle.gameObject;
            int textIndex = m_ItemText != null ? IndexOfText(m_Template.GetComponentInChildren<Toggle>(true), m_ItemText) : -1;
            for (int i = 0; i < m_Options.Count; i++)
            {
                var copy = Instantiate(item, item.transform.parent, false);
                copy.name = "Item " + i + ": " + m_Options[i].text;
                copy.SetActive(true);
                var toggle = copy.GetComponent<Toggle>();
                var texts = copy.GetComponentsInChildren<TMP_Text>(true);
                if (textIndex >= 0 && textIndex < texts.Length) texts[textIndex].text = m_Options[i].text ?? "";
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(_ => OnSelectItem(index, toggle));
            }
            item.SetActive(false);
            m_List = list;
        }

        public void Hide()
        {
            if (m_List == null) return;
            Destroy(m_List);
            m_List = null;
        }

        // any change of an item's toggle chooses that item (Unity turns it back on)
        void OnSelectItem(int index, Toggle toggle)
        {
            if (m_List == null) return;
            if (!toggle.isOn) toggle.isOn = true;
            value = index;
            Hide();
        }

        // where the template's item label sits among the item's texts, to find it again in each copy
        static int IndexOfText(Toggle templateItem, TMP_Text itemText)
        {
            if (templateItem == null) return -1;
            return Array.IndexOf(templateItem.GetComponentsInChildren<TMP_Text>(true), itemText);
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }
    }
}
