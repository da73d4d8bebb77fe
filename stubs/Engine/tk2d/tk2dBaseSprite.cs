// Stand-in for the 2D Toolkit sprite base component: holds the tint colour and the name of the
// sprite last set; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    string shownSpriteName;

    public Color color { get; set; } = Color.white;

    /// <summary>Shows the sprite of that name from the sprite's collection (here: remembers the name).</summary>
    public void SetSprite(string spriteName)
    {
        shownSpriteName = spriteName;
    }
}
