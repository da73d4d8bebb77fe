// Stand-in for the LeanTween tweening library: starts tweens of scale, position, rotation and alpha
// and runs them on the engine's frames (Engine.FrameUpdate, Time.deltaTime) until they end.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static bool hooked;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localScale, v => t.localScale = v, to, time);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, () => rectTrans.localScale, v => rectTrans.localScale = v, to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localScale, v =>
        {
            Vector3 s = t.localScale;
            s.x = v.x;
            t.localScale = s;
        }, new Vector3(to, 0f, 0f), time);
    }

    /// <summary>Fades the alpha of the object's UI graphic, sprite renderer or tk2d sprite.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, () => new Vector3(ReadAlpha(gameObject), 0f, 0f), v => WriteAlpha(gameObject, v.x),
            new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return alpha(rectTrans.gameObject, to, time);
    }

    /// <summary>Moves a UI rect: tweens its anchoredPosition (x and y of to).</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        // The z of to is dropped in this stub, unlike LeanTween, which tweens anchoredPosition3D,
        // z included.
        return Add(rectTrans.gameObject, () =>
        {
            Vector2 p = rectTrans.anchoredPosition;
            return new Vector3(p.x, p.y, 0f);
        }, v => rectTrans.anchoredPosition = new Vector2(v.x, v.y), new Vector3(to.x, to.y, 0f), time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localPosition, v => t.localPosition = v, to, time);
    }

    /// <summary>Tweens the local euler angles to the given angles.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localEulerAngles, v => t.localEulerAngles = v, to, time);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localEulerAngles, v =>
        {
            Vector3 e = t.localEulerAngles;
            e.z = v.z;
            t.localEulerAngles = e;
        }, new Vector3(0f, 0f, to), time);
    }

    /// <summary>Drops every tween of the object without calling its onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr tween in tweens)
        {
            if (ReferenceEquals(tween.target, gameObject))
                tween.dead = true;
        }
    }

    static LTDescr Add(GameObject target, Func<Vector3> read, Action<Vector3> write, Vector3 to, float time)
    {
        if (!hooked)
        {
            UnityEngine.Engine.FrameUpdate += Tick;
            UnityEngine.Engine.Resetting += Clear;
            hooked = true;
        }
        LTDescr tween = new LTDescr(target, read, write, to, time);
        tweens.Add(tween);
        return tween;
    }

    static void Tick()
    {
        tweens.RemoveAll(t => t.dead);
        float dt = Time.deltaTime;
        // Tweens started by an onComplete during this pass begin on the next frame.
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.dead)
                continue;
            if (tween.target == null)
            {
                tween.dead = true;
                continue;
            }
            tween.Advance(dt);
        }
        tweens.RemoveAll(t => t.dead);
    }

    static void Clear()
    {
        tweens.Clear();
        UnityEngine.Engine.FrameUpdate -= Tick;
        UnityEngine.Engine.Resetting -= Clear;
        hooked = false;
    }

    static float ReadAlpha(GameObject gameObject)
    {
        Graphic graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null)
            return graphic.color.a;
        SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
        if (renderer != null)
            return renderer.color.a;
        tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
        if (sprite != null)
            return sprite.color.a;
        return 1f;
    }

    static void WriteAlpha(GameObject gameObject, float a)
    {
        Graphic graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null)
        {
            Color c = graphic.color;
            c.a = a;
            graphic.color = c;
        }
        SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            Color c = renderer.color;
            c.a = a;
            renderer.color = c;
        }
        tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            Color c = sprite.color;
            c.a = a;
            sprite.color = c;
        }
    }
}
