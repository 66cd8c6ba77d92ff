// Stand-in for the SimpleGesture touch asset: keeps the callbacks the game registers; the host
// fires them when a tap or a swipe is typed.
using System;

public static class SimpleGesture
{
    static Action tap, swipeLeft, swipeRight;

    public static void OnTap(Action callback) { tap += callback; }
    public static void On4AxisFlickSwipeLeft(Action callback) { swipeLeft += callback; }
    public static void On4AxisFlickSwipeRight(Action callback) { swipeRight += callback; }

    public static void Tap() { tap?.Invoke(); }
    public static void SwipeLeft() { swipeLeft?.Invoke(); }
    public static void SwipeRight() { swipeRight?.Invoke(); }

    internal static void Clear() { tap = swipeLeft = swipeRight = null; }
}
