// Stand-in for DOTween: the tweens that src/ starts, advanced on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

/// <summary>
/// Tweens advance only inside Engine.frame, and a loop count of -1, which DOTween treats as
/// endless, makes a tween here jump to its end value and complete on its first frame.
/// </summary>
public enum Ease { Linear, InOutSine }
public enum LoopType { Yoyo }

public class Tweener(float from, float to, float duration, Action<float> setter)
{
    internal static readonly List<Tweener> running = new();
    float elapsed;
    int loops = 1;
    LoopType loopType;
    Ease ease;
    Action onComplete;

    internal static Tweener start(Tweener t)
    {
        running.Add(t);
        return t;
    }

    public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
    public Tweener SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
    public Tweener OnComplete(Action action) { onComplete = action; return this; }

    public void Complete()
    {
        if (!running.Remove(this)) return;
        elapsed = duration * loops;
        apply();
        onComplete?.Invoke();
    }

    void apply()
    {
        var loop = duration > 0 ? Math.Min((int)(elapsed / duration), loops - 1) : loops - 1;
        var p = duration > 0 ? Math.Min((elapsed - loop * duration) / duration, 1) : 1;
        if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
        if (ease == Ease.InOutSine) p = (float)(1 - Math.Cos(Math.PI * p)) / 2;
        setter(from + (to - from) * p);
    }

    internal static void update(float deltaTime)
    {
        foreach (var t in running.ToList()) t.step(deltaTime);
    }

    void step(float deltaTime)
    {
        elapsed += deltaTime;
        if (elapsed >= duration * loops - 1e-4f) Complete(); else apply();
    }
}

public static class DOVirtual
{
    public static Tweener Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
        Tweener.start(new(from, to, duration, onVirtualUpdate));
}

public static class DOTweenModuleUI
{
    public static Tweener DOFade(this Text target, float endValue, float duration) =>
        Tweener.start(new(target.color.a, endValue, duration, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a)));
}
