// Stand-in for TextMeshPro (TMPro): text components hold their text and colour; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Text is only stored: no mesh, layout or font work happens.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer
        {
            get
            {
                Renderer r = GetComponent<MeshRenderer>();
                if (r == null)
                {
                    r = gameObject.AddComponent<MeshRenderer>();
                }
                return r;
            }
        }
    }
}
