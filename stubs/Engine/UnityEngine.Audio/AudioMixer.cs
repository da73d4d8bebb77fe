// Stand-in for the Unity engine's audio mixer assets (UnityEngine.Audio): a mixer holds its named snapshots and
// which one it was last moved to; nothing is heard. The scene builder names the snapshots when it makes a mixer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer() : this(new string[0]) { }

        public AudioMixer(params string[] snapshotNames)
        {
            foreach (string snapshotName in snapshotNames)
            {
                m_Snapshots.Add(new AudioMixerSnapshot(this, snapshotName));
            }
        }

        internal AudioMixerSnapshot currentSnapshot;

        // Null when the mixer has no snapshot of that name.
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return m_Snapshots.Find(s => s.name == name);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
    }

    public class AudioMixerSnapshot : Object
    {
        private readonly AudioMixer m_Mixer;

        internal AudioMixerSnapshot(AudioMixer mixer, string snapshotName)
        {
            m_Mixer = mixer;
            name = snapshotName;
        }

        // The mixer takes this snapshot's settings (at once: there is no sound to fade).
        public void TransitionTo(float timeToReach)
        {
            m_Mixer.currentSnapshot = this;
        }
    }
}
