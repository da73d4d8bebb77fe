// Stand-in for the Unity engine's UI InputField component (UnityEngine.UI): holds its text within the character
// limit; the host types into it and ends the edit through onEndEdit. The editor opens no on-screen keyboard.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private string m_Text = string.Empty;
        private int m_CharacterLimit;

        protected TouchScreenKeyboard m_Keyboard;

        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        // A limit of 0 means no limit; longer text is cut to the limit.
        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
                {
                    newText = newText.Substring(0, m_CharacterLimit);
                }
                m_Text = newText;
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                text = m_Text;
            }
        }
    }
}
