// Stand-in for the Unity engine's UI Dropdown component (UnityEngine.UI): holds its options and the index of the
// chosen one; nothing is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }

            public string text { get; set; }
        }

        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); }
        }

        // Kept within the options: 0 up to the last option's index.
        public int value
        {
            get { return m_Value; }
            set { m_Value = Math.Clamp(value, 0, Math.Max(0, m_Options.Count - 1)); }
        }
    }
}
