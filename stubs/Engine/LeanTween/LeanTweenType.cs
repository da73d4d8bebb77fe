// Stand-in for the LeanTween tweening library's ease types: the values the game names. The stand-in
// interpolates every ease linearly; only the end value is exact.
public enum LeanTweenType
{
    linear,
    easeOutBack,
    easeInCirc,
    easeInCubic,
    easeInOutBounce,
    easeInOutCubic,
    easeInOutQuad,
    easeInOutSine,
    easeOutCirc,
    easeOutCubic,
    easeSpring
}
