// Stand-in for the Unity engine's UI Toggle component (UnityEngine.UI): holds its state and raises
// onValueChanged when the state changes; in a group (ToggleGroup), turning it on turns the others off.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group != null) m_Group.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.toggles.Exists(t => t != this && t.m_IsOn))
                {
                    return;
                }
                Set(value);
            }
        }

        internal void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (value && m_Group != null)
            {
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(value);
        }
    }
}
