// Stand-in for the LeanTween tweening plug-in: a sequence. Appended tweens and pauses run one after
// another; a tween waits, counted as tweening but not started, until the items before it have ended.
using System.Collections.Generic;

public class LTSeq
{
    readonly List<LTDescr> waiting = new List<LTDescr>();
    LTDescr current;

    public LTSeq append(LTDescr tween)
    {
        tween.seq = this;
        if (current == null) current = tween;
        else { tween.held = true; waiting.Add(tween); }
        return this;
    }

    public LTSeq append(float delay) => append(LeanTween.pause(delay));

    internal void Ended(LTDescr tween)
    {
        if (tween != current) { waiting.Remove(tween); return; }
        current = null;
        if (waiting.Count == 0) return;
        current = waiting[0];
        waiting.RemoveAt(0);
        current.held = false;
    }
}
