// Stand-in for the LWF Flash-animation runtime's player object: owns the root movie of one
// LWFObject and advances it on the engine's frames (Engine.FrameUpdate) while the object is
// active and enabled; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
    public class LWF
    {
        static readonly List<LWF> live = new List<LWF>();
        static bool hooked;

        internal readonly LWFObject owner;

        public Movie rootMovie { get; }

        internal LWF(LWFObject owner)
        {
            this.owner = owner;
            rootMovie = new Movie();
            if (!hooked)
            {
                UnityEngine.Engine.FrameUpdate += Tick;
                UnityEngine.Engine.Resetting += Clear;
                hooked = true;
            }
            live.Add(this);
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            live.RemoveAll(l => l.owner == null);
            foreach (LWF l in live.ToArray())
            {
                if (l.owner.enabled && l.owner.gameObject.activeInHierarchy)
                    l.rootMovie.Advance(dt);
            }
        }

        static void Clear()
        {
            live.Clear();
            UnityEngine.Engine.FrameUpdate -= Tick;
            UnityEngine.Engine.Resetting -= Clear;
            hooked = false;
        }
    }
}
