// Stand-in for the TextMesh Pro plug-in (TMPro): text, input field and dropdown that hold their state.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; }
        public bool enableWordWrapping { get; set; }
        public int maxVisibleCharacters { get; set; }
        /// <summary>
        /// The width is the character count of the text, not a width measured from the font as in
        /// TextMesh Pro.
        /// </summary>
        public float preferredWidth => text.Length;
        public float preferredHeight => 1f;

        public void SetText(string value) => text = value;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public TMP_Text textComponent { get; set; }
        public TMP_Text placeholder { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetTextWithoutNotify(string value) => m_Text = value ?? "";
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Stores the index unclamped, where TextMesh Pro clamps it to the options.
        /// </summary>
        public void SetValueWithoutNotify(int input) => m_Value = input;
        public void AddOptions(List<string> texts) => texts.ForEach(t => options.Add(new OptionData(t)));
        public void ClearOptions() => options.Clear();
        /// <summary>
        /// Leaves captionText unchanged, where TextMesh Pro writes the selected option's text into
        /// it.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }
}
