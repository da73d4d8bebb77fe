// Stand-in for the Unity engine's UI Image component (UnityEngine.UI): holds its sprites; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private Sprite m_OverrideSprite;

        public Sprite sprite { get; set; }

        // The sprite shown: the override when one is set, else the sprite.
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }
    }
}
