// Stand-in for the LeanTween tweening library's tween handle: one running tween, advanced each frame
// by LeanTween, with its delay, ping-pong loops and completion callback.
using System;
using UnityEngine;

public class LTDescr
{
    /// <summary>Called once when the tween ends (never for an endless ping-pong or a cancelled tween).</summary>
    public Action onComplete;

    internal readonly GameObject target;
    internal bool dead;

    readonly Func<Vector3> read;
    readonly Action<Vector3> write;
    readonly float time;
    Vector3 from;
    Vector3 to;
    float delay;
    float elapsed;
    bool started;
    // Legs still to run after the current one: 0 for a plain tween, -1 for endless ping-pong.
    int legsAfterThis;

    internal LTDescr(GameObject target, Func<Vector3> read, Action<Vector3> write, Vector3 to, float time)
    {
        this.target = target;
        this.read = read;
        this.write = write;
        this.to = to;
        this.time = time;
    }

    /// <summary>Records the ease; every ease is run as a straight line here.</summary>
    public LTDescr setEase(LeanTweenType easeType)
    {
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>Goes to the target and back loops times (0 or less: forever), then completes at the start value.</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        legsAfterThis = loops > 0 ? loops * 2 - 1 : -1;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    internal void Advance(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
                return;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            // The start value is read when the tween begins moving, after its delay.
            from = read();
            started = true;
        }
        elapsed += dt;
        if (elapsed < time)
        {
            write(Lerp(from, to, elapsed / time));
            return;
        }
        write(to);
        if (legsAfterThis != 0)
        {
            if (legsAfterThis > 0)
                legsAfterThis--;
            Vector3 back = from;
            from = to;
            to = back;
            elapsed = Math.Max(0f, elapsed - time);
            return;
        }
        dead = true;
        Action done = onComplete;
        onComplete = null;
        if (done != null)
            done();
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}
