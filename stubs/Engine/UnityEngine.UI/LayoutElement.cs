// Stand-in for the Unity engine's UI LayoutElement component (UnityEngine.UI): holds its preferred width
// (-1 when unset); no layout is computed.
using System;

namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
    }
}
