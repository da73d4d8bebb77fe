// Stand-in for the Unity engine's plain components and device services (audio sources, particle systems,
// renderers, rigidbodies, text meshes, the on-screen keyboard, the Android bridge, WWW, Screen):
// they hold the values they are given; nothing is played, drawn, simulated or sent.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear
    }

    public class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private bool m_Playing;

        public AudioClip clip { get; set; }

        // Clamped to 0..1 as the engine does.
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Math.Clamp(value, 0f, 1f); }
        }

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioRolloffMode rolloffMode { get; set; }

        public float spatialBlend { get; set; }

        // Nothing is heard, so the play position never moves.
        public float time
        {
            get { return 0f; }
        }

        // Clips here are silent and have no length: a one-shot ends as soon as it starts, a looping
        // source plays until it is stopped.
        public bool isPlaying
        {
            get { return m_Playing && loop; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Loop = true;
        private float m_CycleStart;
        private float m_Duration = 5f;
        private float m_EmittedUntil = float.NegativeInfinity;

        public float time { get; set; }

        public float duration
        {
            get { return m_Duration; }
        }

        public bool enableEmission { get; set; } = true;

        // Turning looping off while playing lets the current cycle run to its end.
        public bool loop
        {
            get { return m_Loop; }
            set
            {
                if (m_Loop && !value && m_Playing && m_Duration > 0f)
                {
                    float cycles = (float)Math.Floor((Time.time - m_CycleStart) / m_Duration);
                    m_CycleStart += Math.Max(0f, cycles) * m_Duration;
                }
                m_Loop = value;
            }
        }

        public Color startColor { get; set; } = Color.white;

        public float startSize { get; set; } = 1f;

        public void Play()
        {
            m_Playing = true;
            m_CycleStart = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        // Emitted particles live for one duration.
        public void Emit(int count)
        {
            if (count > 0)
            {
                m_EmittedUntil = Time.time + m_Duration;
            }
        }

        // Alive while playing: a looping system until stopped, a single cycle for its duration;
        // particles emitted by Emit keep it alive for their life.
        public bool IsAlive()
        {
            if (Time.time < m_EmittedUntil)
            {
                return true;
            }
            if (!m_Playing)
            {
                return false;
            }
            return m_Loop || Time.time < m_CycleStart + m_Duration;
        }
    }

    public class Renderer : Component
    {
        private Material m_Material = new Material();

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return m_Material; }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;

        public Sprite sprite { get; set; }
    }

    public enum ForceMode
    {
        Impulse,
        Acceleration
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public float mass { get; set; } = 1f;

        // The velocity takes the force; nothing moves the body (no physics is simulated).
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity = velocity + force * (1f / mass);
            }
            else
            {
                velocity = velocity + force * Time.deltaTime;
            }
        }

        public void ResetInertiaTensor()
        {
        }
    }

    public class Collision
    {
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter
    }

    // Like the engine's, a text mesh brings the MeshRenderer it is drawn with.
    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;

        protected internal override void OnAttached()
        {
            if (GetComponent<Renderer>() == null)
            {
                gameObject.AddComponent<MeshRenderer>();
            }
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default
    }

    // The editor shows no on-screen keyboard: an opened one stays active and never reports done.
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text ?? string.Empty;
            active = true;
        }

        public static bool visible
        {
            get { return false; }
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            opened = new TouchScreenKeyboard(text);
            return opened;
        }

        private static TouchScreenKeyboard opened;

        static TouchScreenKeyboard()
        {
            Engine.Resetting += () => opened = null;
        }

        /// <summary>Host-only (not Unity's): the player types text on the open keyboard and presses done; false when none is open.</summary>
        public static bool Submit(string text)
        {
            TouchScreenKeyboard keyboard = opened;
            opened = null;
            if (keyboard == null || !keyboard.active) return false;
            keyboard.text = text;
            keyboard.active = false;
            keyboard.done = true;
            return true;
        }

        public string text { get; set; }

        public bool active { get; private set; }

        public bool done { get; private set; }

        public bool wasCanceled { get; private set; }
    }

    // The Android bridge exists only on Android; the platform here is the editor.
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
            throw NotOnThisPlatform();
        }

        internal static NotSupportedException NotOnThisPlatform()
        {
            return new NotSupportedException("The Android bridge is not available on this platform.");
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw NotOnThisPlatform();
        }

        public void CallStatic(string methodName, params object[] args)
        {
            throw NotOnThisPlatform();
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            throw NotOnThisPlatform();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw NotOnThisPlatform();
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }

    // No network is reached through WWW here: a request ends at once with an error.
    public class WWW
    {
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            error = "No network: " + url + " was not requested.";
        }

        public string error { get; }
    }

    public static class Screen
    {
        private static readonly int s_Width = 1080;
        private static readonly int s_Height = 1920;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }
    }
}
