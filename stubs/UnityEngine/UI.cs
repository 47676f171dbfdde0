// Stand-in for UnityEngine.UI (uGUI): widgets hold their state; nothing is laid out or drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return RectTransformOf(this); }
        }

        // UI objects always have a RectTransform in Unity; a plain Transform is upgraded on first use.
        internal static RectTransform RectTransformOf(Component c)
        {
            RectTransform rt = c.transform as RectTransform;
            if (rt == null)
            {
                rt = c.gameObject.AddComponent<RectTransform>();
            }
            return rt;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private Font m_Font;

        [SerializeField]
        protected string m_Text = "";

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class RectMask2D : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get { return Graphic.RectTransformOf(this); }
        }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Both methods are empty here, so no child is placed; in Unity the group sets its
        /// children's positions and sizes per axis.
        /// </summary>
        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField]
        private float m_VerticalNormalizedPosition = 1f;

        /// <summary>
        /// Here it only stores the value; Unity's setter also moves the content to match.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here; Unity rebuilds the layout under the root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
