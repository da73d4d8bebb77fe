// Stand-in for the Unity engine's UI layout groups and RectOffset (UnityEngine.UI): they hold their settings;
// no layout is computed.
using System;

namespace UnityEngine.UI
{
    public class RectOffset
    {
        public RectOffset() { }

        public int left { get; set; }

        public int right { get; set; }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childForceExpandWidth { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}
