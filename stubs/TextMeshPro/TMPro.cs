// Stand-in for TextMesh Pro (TMPro): text and an input field that reports each change.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        /// <summary>
        /// A plain field here; TextMesh Pro's text setter also rebuilds the mesh.
        /// </summary>
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Behaviour
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public string text
        {
            get => m_Text;
            set { if (m_Text == value) return; m_Text = value; m_OnValueChanged.Invoke(value); }
        }
    }
}
