// Stand-in for the Unity engine's UI ToggleGroup (UnityEngine.UI): of the toggles in the group one at most is on.
// Turning one on turns the others off, and they raise onValueChanged with false; unless allowSwitchOff, the toggle
// that is on stays on when it is switched off.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.Set(false);
                }
            }
        }
    }
}
