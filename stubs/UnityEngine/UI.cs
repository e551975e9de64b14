// Stand-in for UnityEngine.UI: Image, Text, Button, Slider, GridLayoutGroup.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1;
        [SerializeField] float m_Value;
        /// <summary>
        /// Setting only clamps the value; no onValueChanged fires, unlike Unity.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public int constraintCount = 2;
    }
}
