// Stand-in for the Unity engine's UI Selectable and ColorBlock (UnityEngine.UI): the base of Button, Toggle,
// InputField and Dropdown; holds its interactable flag, tint colours and target graphic; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        private Graphic m_TargetGraphic;
        private bool m_TargetGraphicSet;

        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f)
        };

        // Until one is set, the target is the Graphic on the same object, as the editor sets it up
        // when the component is added.
        public Graphic targetGraphic
        {
            get { return m_TargetGraphicSet ? m_TargetGraphic : GetComponent<Graphic>(); }
            set
            {
                m_TargetGraphic = value;
                m_TargetGraphicSet = true;
            }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        // Selection has no look to show here.
        public virtual void OnSelect(BaseEventData eventData)
        {
        }
    }
}
