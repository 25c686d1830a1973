// Stand-in for UniRx's Unity side, written on UniRx's core: the frame streams,
// Button.OnClickAsObservable, and a main-thread scheduler that runs on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UniRx;

public static partial class Observable
{
    /// <summary>
    /// EveryUpdate and EveryLateUpdate emit Engine's frame count each frame, and scheduled actions
    /// run inside Engine.frame after the tweens, once Time.time reaches their due time.
    /// </summary>
    public static IObservable<long> EveryUpdate() => Engine.update;
    public static IObservable<long> EveryLateUpdate() => Engine.lateUpdate;
}

public static class UnityUIComponentExtensions
{
    public static IObservable<Unit> OnClickAsObservable(this Button button) =>
        Observable.FromEvent(h => button.onClick.AddListener(h), h => button.onClick.RemoveListener(h));
}

public class MainThreadScheduler : IScheduler
{
    internal static readonly List<(float due, Action action)> queue = new();

    public DateTimeOffset Now => DateTimeOffset.UnixEpoch.AddSeconds(Time.time);

    public IDisposable Schedule(Action action) => Schedule(TimeSpan.Zero, action);

    public IDisposable Schedule(TimeSpan dueTime, Action action)
    {
        var cancel = new BooleanDisposable();
        queue.Add((Time.time + (float)dueTime.TotalSeconds, () => { if (!cancel.IsDisposed) action(); }));
        return cancel;
    }

    internal static void run()
    {
        foreach (var e in queue.Where(e => e.due <= Time.time + 1e-4f).OrderBy(e => e.due).ToList())
        {
            queue.Remove(e);
            e.action();
        }
    }
}
