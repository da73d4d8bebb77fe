// Stand-in for the LWF Flash-animation runtime's movie: the frame state of an animation (current
// frame, frame count, playing) and its colour transform; frames advance at 30 per second while
// playing, wrapping to 0 after the last; nothing is drawn.
namespace LWF
{
    public class Movie
    {
        const float FrameTime = 1f / 30f;

        float pending;
        ColorTransform colorTransform;

        /// <summary>Frame shown now, counted from 0.</summary>
        public int currentFrame { get; set; }

        /// <summary>Number of frames of the loaded animation; 0 while unknown (frames then count up without wrapping).</summary>
        public int totalFrames { get; set; }

        public bool playing { get; set; }

        public void GotoAndPlay(int frameNo)
        {
            if (totalFrames > 0 && frameNo >= totalFrames)
                frameNo = totalFrames - 1;
            if (frameNo < 0)
                frameNo = 0;
            currentFrame = frameNo;
            pending = 0f;
            playing = true;
        }

        public void SetColorTransform(ColorTransform colorTransform)
        {
            this.colorTransform = colorTransform;
        }

        internal void CopyFrom(Movie other)
        {
            currentFrame = other.currentFrame;
            totalFrames = other.totalFrames;
            playing = other.playing;
            colorTransform = other.colorTransform;
        }

        internal void Advance(float dt)
        {
            if (!playing)
            {
                pending = 0f;
                return;
            }
            pending += dt;
            // The small margin keeps frames of exactly 1/30 s from losing a step to rounding.
            while (pending + 0.0001f >= FrameTime)
            {
                pending -= FrameTime;
                currentFrame++;
                if (totalFrames > 0 && currentFrame >= totalFrames)
                    currentFrame = 0;
            }
        }
    }
}
