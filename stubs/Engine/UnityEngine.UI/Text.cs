// Stand-in for the Unity engine's UI Text component (UnityEngine.UI): holds its text and layout values; nothing
// is drawn. The preferred width is estimated as half the font size per character.
using System;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public float preferredWidth
        {
            get { return m_Text.Length * fontSize * 0.5f; }
        }
    }
}
