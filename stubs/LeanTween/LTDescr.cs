// Stand-in for the LeanTween tweening plug-in: one tween and its settings. LeanTween steps it once
// a frame; it reads its start value when it starts (after its delay), eases each leg, loops as set
// and calls onComplete after its last leg (never for endless loops, a cancel or a destroyed target).
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LTDescr
{
    internal readonly GameObject gameObject;
    readonly Object target;
    readonly float time;
    readonly Action begin;
    readonly Action<float> apply;
    float delay, passed;
    Func<float, float> ease = LeanEase.Of(LeanTweenType.linear);
    int legsLeft = 1;
    bool pingPong, backwards, started;
    Action onComplete;
    internal bool ended, held;
    internal LTSeq seq;

    internal LTDescr(GameObject gameObject, Object target, float time, Action begin, Action<float> apply)
    {
        this.gameObject = gameObject;
        this.target = target;
        this.time = time;
        this.begin = begin;
        this.apply = apply;
    }

    internal bool Alive => !ended && (ReferenceEquals(target, null) || target);

    public LTDescr setEase(LeanTweenType easeType) { ease = LeanEase.Of(easeType); return this; }
    public LTDescr setEaseInOutBounce() => setEase(LeanTweenType.easeInOutBounce);
    public LTDescr setEaseInOutCubic() => setEase(LeanTweenType.easeInOutCubic);
    public LTDescr setEaseInQuint() => setEase(LeanTweenType.easeInQuint);
    public LTDescr setEaseInBack() => setEase(LeanTweenType.easeInBack);
    public LTDescr setEaseOutCubic() => setEase(LeanTweenType.easeOutCubic);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);
    public LTDescr setEaseShake() => setEase(LeanTweenType.easeShake);
    public LTDescr setEaseInQuad() => setEase(LeanTweenType.easeInQuad);

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setLoopPingPong() => setLoopPingPong(0);
    // n round trips, each leg taking the tween's time; 0 or less loops forever.
    public LTDescr setLoopPingPong(int loops) { pingPong = true; legsLeft = loops > 0 ? 2 * loops : -1; return this; }
    public LTDescr setLoopClamp() { pingPong = false; legsLeft = -1; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    internal void Step(float dt)
    {
        if (ended || held) return;
        if (!Alive) { End(false); return; }
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            started = true;
            if (begin != null) begin();
        }
        passed += dt;
        while (passed >= time)
        {
            if (legsLeft > 0 && --legsLeft == 0)
            {
                Show(1f);
                End(true);
                return;
            }
            if (time <= 0f) { passed = 0f; Show(1f); return; }
            passed -= time;
            if (pingPong) backwards = !backwards;
        }
        Show(passed / time);
    }

    void Show(float legProgress) => apply(ease(backwards ? 1f - legProgress : legProgress));

    internal void End(bool complete)
    {
        if (ended) return;
        ended = true;
        if (seq != null) seq.Ended(this);
        if (complete && onComplete != null) onComplete();
    }
}
