// Stand-in for the Unity engine's plain assets (Sprite, Texture, Texture2D, AudioClip, Material, TextAsset):
// each holds its values; nothing is drawn or played. Resources.Load makes blank ones named after their path.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() { }
    }

    public class Texture : Object
    {
        public Texture() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
    }

    public class Material : Object
    {
        public Material() { }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            this.text = text ?? string.Empty;
        }

        public string text { get; }
    }
}
