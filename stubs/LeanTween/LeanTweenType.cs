// Stand-in for the LeanTween tweening plug-in: its easing curves, 38 of them as LTtest shows;
// notUsed and the loop kinds once, clamp and pingPong ease linearly. punch and easeShake swing
// out and end where they started.
using System;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
    easeSpring, easeShake, punch, once, clamp, pingPong
}

// Each curve maps the leg's progress t in [0,1] to the share of the way from start to end.
static class LeanEase
{
    const float Back = 1.70158f;
    const float PI = (float)Math.PI;

    public static Func<float, float> Of(LeanTweenType type)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return t => Out(t, 2);
            case LeanTweenType.easeInQuad: return t => In(t, 2);
            case LeanTweenType.easeInOutQuad: return t => InOut(t, 2);
            case LeanTweenType.easeInCubic: return t => In(t, 3);
            case LeanTweenType.easeOutCubic: return t => Out(t, 3);
            case LeanTweenType.easeInOutCubic: return t => InOut(t, 3);
            case LeanTweenType.easeInQuart: return t => In(t, 4);
            case LeanTweenType.easeOutQuart: return t => Out(t, 4);
            case LeanTweenType.easeInOutQuart: return t => InOut(t, 4);
            case LeanTweenType.easeInQuint: return t => In(t, 5);
            case LeanTweenType.easeOutQuint: return t => Out(t, 5);
            case LeanTweenType.easeInOutQuint: return t => InOut(t, 5);
            case LeanTweenType.easeInSine: return t => 1f - Cos(t * PI / 2f);
            case LeanTweenType.easeOutSine: return t => Sin(t * PI / 2f);
            case LeanTweenType.easeInOutSine: return t => (1f - Cos(t * PI)) / 2f;
            case LeanTweenType.easeInExpo: return t => t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t => t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                return t => t <= 0f ? 0f : t >= 1f ? 1f
                    : t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, 10f - 20f * t)) / 2f;
            case LeanTweenType.easeInCirc: return t => 1f - Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return t => Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInOutCirc:
                return t => t < 0.5f ? (1f - Sqrt(1f - 4f * t * t)) / 2f
                    : (Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return t => 1f - BounceOut(1f - t);
            case LeanTweenType.easeOutBounce: return BounceOut;
            case LeanTweenType.easeInOutBounce:
                return t => t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case LeanTweenType.easeInBack: return t => t * t * ((Back + 1f) * t - Back);
            case LeanTweenType.easeOutBack: return t => { float u = t - 1f; return 1f + u * u * ((Back + 1f) * u + Back); };
            case LeanTweenType.easeInOutBack:
                return t =>
                {
                    const float s = Back * 1.525f;
                    float u = 2f * t;
                    if (u < 1f) return u * u * ((s + 1f) * u - s) / 2f;
                    u -= 2f;
                    return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
                };
            case LeanTweenType.easeInElastic:
                return t => t <= 0f ? 0f : t >= 1f ? 1f : -Pow(2f, 10f * t - 10f) * Sin((10f * t - 10.75f) * 2f * PI / 3f);
            case LeanTweenType.easeOutElastic:
                return t => t <= 0f ? 0f : t >= 1f ? 1f : Pow(2f, -10f * t) * Sin((10f * t - 0.75f) * 2f * PI / 3f) + 1f;
            case LeanTweenType.easeInOutElastic:
                return t =>
                {
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    float s = Sin((20f * t - 11.125f) * 2f * PI / 4.5f);
                    return t < 0.5f ? -Pow(2f, 20f * t - 10f) * s / 2f : Pow(2f, 10f - 20f * t) * s / 2f + 1f;
                };
            case LeanTweenType.easeSpring:
                // easeSpring here is a damped cosine, 1 - cos(2.5πt)(1 - t)², rather than
                // LeanTween's own spring formula, so the size and timing of its overshoots differ.
                // Both versions still run from 0 at t = 0 to 1 at t = 1.
                return t => 1f - Cos(2.5f * PI * t) * Pow(1f - t, 2f);
            // easeShake and punch are sine formulas in this stub, while the real plug-in reads
            // them from keyed AnimationCurves. Their in-between values therefore differ, although
            // both versions start and end at 0.
            case LeanTweenType.easeShake: return t => Sin(2f * PI * t);
            case LeanTweenType.punch: return t => Sin(3f * PI * t) * (1f - t);
            default: return t => t;
        }
    }

    static float In(float t, int p) => Pow(t, p);
    static float Out(float t, int p) => 1f - Pow(1f - t, p);
    static float InOut(float t, int p) => t < 0.5f ? Pow(2f, p - 1) * Pow(t, p) : 1f - Pow(2f - 2f * t, p) / 2f;

    static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }

    static float Sin(float x) => (float)Math.Sin(x);
    static float Cos(float x) => (float)Math.Cos(x);
    static float Sqrt(float x) => (float)Math.Sqrt(Math.Max(0f, x));
    static float Pow(float x, float p) => (float)Math.Pow(x, p);
}
