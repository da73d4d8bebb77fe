using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named clips of one LWF movie: a clip is a range of frames, played once or looped, with a
/// queue of clips to play after the current one. Start and completion are reported by clip name.
/// The movie holds no labels here, so each clip name gets a range of CLIP_FRAME_COUNT frames: the
/// names of T in declaration order first, then other names in the order they are first used. At 30
/// frames a second a clip lasts one second.
/// </summary>
public class LWFSprite<T> : LWFObject
{
    private const int CLIP_FRAME_COUNT = 30;

    public Action<string> animationStartDelegate;
    public Action<string> animationCompleteDelegate;
    /// <summary>
    /// Resources path of the texture sheet the movie is drawn with.
    /// </summary>
    public string animationTextureFolder;

    private Dictionary<string, LWFAnimationInfo> animationInfos = new Dictionary<string, LWFAnimationInfo>();
    private Queue<LWFAnimationClip> clipQueue = new Queue<LWFAnimationClip>();
    private LWFAnimationClip currentClip;
    private int loopsPlayed;
    /// <summary>
    /// Counts started clips, so a completion handler that starts a clip itself is noticed and the
    /// queue is left alone.
    /// </summary>
    private int clipsStarted;
    private int nextFreeSlot = typeof(T).IsEnum ? Enum.GetNames(typeof(T)).Length : 0;

    public void PlayAnimation(T clip, LWFAnimationClipType clipType = LWFAnimationClipType.PlayOnce, int playValue = 0)
    {
        PlayAnimation(clip.ToString(), clipType, playValue);
    }

    /// <summary>
    /// Starts the clip at once, dropping the current clip and everything queued. For a Loop clip
    /// playValue is how many times it plays before it completes; 0 loops until a queued clip or
    /// another PlayAnimation replaces it.
    /// </summary>
    public void PlayAnimation(string clipName, LWFAnimationClipType clipType = LWFAnimationClipType.PlayOnce, int playValue = 0)
    {
        clipQueue.Clear();
        StartClip(new LWFAnimationClip(GetLWFAnimationInfo(clipName), clipType, playValue));
    }

    public void QueueAnimation(T clip, LWFAnimationClipType clipType = LWFAnimationClipType.PlayOnce, int playValue = 0)
    {
        QueueAnimation(clip.ToString(), clipType, playValue);
    }

    /// <summary>
    /// Plays the clip after the current one and those queued before it; with nothing playing it
    /// starts at once. An endless loop gives way at the end of its current pass.
    /// </summary>
    public void QueueAnimation(string clipName, LWFAnimationClipType clipType = LWFAnimationClipType.PlayOnce, int playValue = 0)
    {
        LWFAnimationClip clip = new LWFAnimationClip(GetLWFAnimationInfo(clipName), clipType, playValue);
        if (currentClip == null)
        {
            StartClip(clip);
        }
        else
        {
            clipQueue.Enqueue(clip);
        }
    }

    /// <summary>
    /// Resumes the movie from the frame it shows.
    /// </summary>
    public void Play()
    {
        lwf.rootMovie.playing = true;
    }

    /// <summary>
    /// Holds the movie on the frame it shows; the current clip resumes with Play.
    /// </summary>
    public void Stop()
    {
        lwf.rootMovie.playing = false;
    }

    /// <summary>
    /// Shows the given frame of the movie without changing whether it plays. A frame outside the
    /// current clip's range ends that clip on the next frame.
    /// </summary>
    public void SetAnimationFrame(int frame)
    {
        lwf.rootMovie.currentFrame = frame;
    }

    /// <summary>
    /// The frame range of a clip name; a name seen for the first time gets the next free range.
    /// </summary>
    public LWFAnimationInfo GetLWFAnimationInfo(string clipName)
    {
        LWFAnimationInfo info;
        if (animationInfos.TryGetValue(clipName, out info))
        {
            return info;
        }

        int slot = typeof(T).IsEnum ? Array.IndexOf(Enum.GetNames(typeof(T)), clipName) : -1;
        if (slot < 0)
        {
            slot = nextFreeSlot;
            nextFreeSlot++;
        }

        info = new LWFAnimationInfo(slot * CLIP_FRAME_COUNT, CLIP_FRAME_COUNT, clipName);
        animationInfos[clipName] = info;
        return info;
    }

    void StartClip(LWFAnimationClip clip)
    {
        currentClip = clip;
        loopsPlayed = 0;
        clipsStarted++;
        lwf.rootMovie.GotoAndPlay(clip.animInfo.startFrame);

        if (animationStartDelegate != null)
        {
            animationStartDelegate(clip.animInfo.animation);
        }
    }

    /// <summary>
    /// The movie advances on the engine's frame before LateUpdate; a frame past the clip's range
    /// means the clip has played through.
    /// </summary>
    void LateUpdate()
    {
        if (currentClip == null || !lwf.rootMovie.playing)
        {
            return;
        }

        int startFrame = currentClip.animInfo.startFrame;
        int frameCount = currentClip.animInfo.frameCount;
        int frame = lwf.rootMovie.currentFrame;
        if (frame >= startFrame && frame < startFrame + frameCount)
        {
            return;
        }

        if (currentClip.clipType == LWFAnimationClipType.Loop)
        {
            loopsPlayed++;
            bool endless = currentClip.playValue <= 0;
            if ((endless && clipQueue.Count == 0) || (!endless && loopsPlayed < currentClip.playValue))
            {
                // Frames run past the end carry over into the next pass.
                int carried = frame >= startFrame + frameCount ? (frame - startFrame - frameCount) % frameCount : 0;
                lwf.rootMovie.currentFrame = startFrame + carried;
                return;
            }
        }

        CompleteClip();
    }

    /// <summary>
    /// Holds the clip's last frame, reports it, then starts the next queued clip unless the
    /// completion handler already started one.
    /// </summary>
    void CompleteClip()
    {
        LWFAnimationClip finished = currentClip;
        int startedBefore = clipsStarted;

        currentClip = null;
        lwf.rootMovie.currentFrame = finished.animInfo.startFrame + finished.animInfo.frameCount - 1;
        lwf.rootMovie.playing = false;

        if (animationCompleteDelegate != null)
        {
            animationCompleteDelegate(finished.animInfo.animation);
        }

        if (clipsStarted == startedBefore && clipQueue.Count > 0)
        {
            StartClip(clipQueue.Dequeue());
        }
    }
}
