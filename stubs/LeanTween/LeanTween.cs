// Stand-in for the LeanTween tweening plug-in: starts tweens of values, positions, scale, rotation
// and canvas alpha, and advances every running tween once a frame by the scaled Time.deltaTime
// (on Host.Ticked). Host.WorldReset drops all tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Host.Ticked += update;
        Host.WorldReset += tweens.Clear;
    }

    static void update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr tween in tweens.ToArray()) tween.Step(dt);
        tweens.RemoveAll(t => t.ended);
    }

    static LTDescr add(GameObject gameObject, UnityEngine.Object target, float time, Action begin, Action<float> apply)
    {
        var tween = new LTDescr(gameObject, target, time, begin, apply);
        tweens.Add(tween);
        return tween;
    }

    internal static LTDescr pause(float time) => add(null, null, time, null, e => { });

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return add(gameObject, gameObject, time, null, e => callOnUpdate(from + (to - from) * e));
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return add(gameObject, gameObject, time, null, e => callOnUpdate(new Color(
            from.r + (to.r - from.r) * e, from.g + (to.g - from.g) * e,
            from.b + (to.b - from.b) * e, from.a + (to.a - from.a) * e)));
    }

    // A tween of a Vector3 read by get when it starts and written by set each frame.
    static LTDescr vector(GameObject gameObject, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return add(gameObject, gameObject, time, () => from = get(), e => set(from + (to - from) * e));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return vector(gameObject, () => t.position, v => t.position = v, to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return vector(gameObject, () => t.localPosition, v => t.localPosition = v, to, time);
    }

    public static LTDescr moveZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        return add(gameObject, gameObject, time, () => from = t.position.z, e =>
        {
            Vector3 p = t.position;
            t.position = new Vector3(p.x, p.y, from + (to - from) * e);
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return vector(gameObject, () => t.localScale, v => t.localScale = v, to, time);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = default(Vector3);
        return add(gameObject, gameObject, time, () => from = t.localEulerAngles,
            e => t.localEulerAngles = new Vector3(from.x, from.y, from.z + (to - from.z) * e));
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform t = gameObject.transform;
        Quaternion from = default(Quaternion);
        return LeanTween.add(gameObject, gameObject, time, () => from = t.localRotation,
            e => t.localRotation = from * Quaternion.AngleAxis(add * e, axis));
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        return add(canvasGroup.gameObject, canvasGroup, time, () => from = canvasGroup.alpha,
            e => canvasGroup.alpha = from + (to - from) * e);
    }

    public static LTSeq sequence(bool initSequence = true) => new LTSeq();

    public static bool isTweening(GameObject gameObject)
    {
        // A null gameObject gives false here. The real isTweening(null) instead reports whether
        // any tween at all is running.
        return !ReferenceEquals(gameObject, null) && tweens.Exists(t => t.Alive && ReferenceEquals(t.gameObject, gameObject));
    }

    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null)) return;
        foreach (LTDescr tween in tweens.ToArray())
            if (ReferenceEquals(tween.gameObject, gameObject)) tween.End(false);
    }
}
