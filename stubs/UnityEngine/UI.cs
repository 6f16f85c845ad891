// Stand-in for UnityEngine.UI: Graphic, Text, Image, Selectable, Button, Slider and InputField.
// They hold their state; nothing is drawn. The player's click calls Button.onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = new Color(1, 1, 1, 1);

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        /// <summary>Setting null stores "", as Unity does.</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        /// <summary>Sizes the rect to the sprite's pixel size (read from its PNG).</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            rectTransform.sizeDelta = new Vector2(m_Sprite.width, m_Sprite.height);
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        /// <summary>Clamped to 0..1 (the default range).</summary>
        public float value
        {
            get { return m_Value; }
            // Unity's Slider clamps to minValue..maxValue, rounds when wholeNumbers is set and
            // raises onValueChanged; this stub only clamps to 0..1.
            set { m_Value = value < 0 ? 0 : value > 1 ? 1 : value; }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
