// Stand-in for TouchKit (gesture recognizers): recognizers are registered and kept, but without a
// screen no touches arrive, so none of their events ever fires.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TouchKit
{
    static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

    static TouchKit()
    {
        Engine.ResetHooks += recognizers.Clear;
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer) => recognizers.Add(recognizer);
}

public abstract class TKAbstractGestureRecognizer
{
    /// <summary>Where the gesture's touches are on the screen; there are none.</summary>
    public Vector2 touchLocation() => Vector2.zero;
}

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;
    public int numberOfTapsRequired = 1;
    public int numberOfTouchesRequired = 1;
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;
    public int minimumNumberOfTouches = 1;
    public Vector2 deltaTranslation;

    public TKPanRecognizer(float minPanDistanceCm = 0.5f) { }
}

public class TKPinchRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPinchRecognizer> gestureRecognizedEvent;
    public event Action<TKPinchRecognizer> gestureCompleteEvent;
    public float deltaScale;
}
