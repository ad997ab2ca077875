// Stand-in for the SimpleGesture package: recognises a two-finger twist from Input's touches each frame and reports it.
// The gesture info classes are the game's own (src/GestureData.cs), so callbacks are taken as delegates and their argument is built by reflection.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SimpleGesture
{
    static readonly List<Delegate> twisting = new List<Delegate>();
    static int finger1 = -1, finger2 = -1;
    static float lastAngle;
    static SimpleGesture() { Engine.Tweens += Step; }

    /// <summary>The callback takes a GestureInfoTwist(center, deltaDistance, position1, position2, clockwise); it is called every frame two fingers turn about each other, deltaDistance being the turn in degrees since the last frame.</summary>
    public static void WhileTwisting(Delegate callback) => twisting.Add(callback);

    static void Step()
    {
        twisting.RemoveAll(c => c.Target is UnityEngine.Object o && !o);
        if (Input.touchCount < 2) { finger1 = finger2 = -1; return; }
        Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
        var v = b.position - a.position;
        var angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        var same = a.fingerId == finger1 && b.fingerId == finger2;
        var delta = Mathf.DeltaAngle(lastAngle, angle);
        finger1 = a.fingerId; finger2 = b.fingerId; lastAngle = angle;
        if (!same || Mathf.Abs(delta) < 1e-3f || a.phase >= TouchPhase.Ended || b.phase >= TouchPhase.Ended) return;
        var args = new object[] { (a.position + b.position) / 2, Mathf.Abs(delta), a.position, b.position, delta < 0 };
        foreach (var c in twisting.ToArray())
            try { c.DynamicInvoke(Activator.CreateInstance(c.Method.GetParameters()[0].ParameterType, args)); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }
}
