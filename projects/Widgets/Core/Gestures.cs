/*
 * Defines the input events widgets receive and the gestures that react to them. Finger events
 * carry a position and a pointer id, and gestures override OnEvent, whose base does nothing.
 * SimpleClickGesture turns a down followed by a nearby up into a tap.
 */
using System;

namespace Widgets.Core {
    public abstract class AGestureEvent {
    }

    public abstract class AFingerEvent : AGestureEvent {
        public readonly float X;
        public readonly float Y;
        public readonly int PointerId;

        protected AFingerEvent(float x, float y, int pointerId) {
            X = x;
            Y = y;
            PointerId = pointerId;
        }
    }

    public class FingerDownEvent : AFingerEvent {
        public FingerDownEvent(float x, float y, int pointerId) : base(x, y, pointerId) {
        }
    }

    public class FingerMoveEvent : AFingerEvent {
        public FingerMoveEvent(float x, float y, int pointerId) : base(x, y, pointerId) {
        }
    }

    public class FingerUpEvent : AFingerEvent {
        public FingerUpEvent(float x, float y, int pointerId) : base(x, y, pointerId) {
        }
    }

    public class FingerCancelEvent : AFingerEvent {
        public FingerCancelEvent(float x, float y, int pointerId) : base(x, y, pointerId) {
        }
    }

    public class PhoneKeyPressed : AGestureEvent {
        /// <summary>
        /// One shared instance stands for the back key.
        /// </summary>
        public static readonly PhoneKeyPressed Back = new PhoneKeyPressed();
    }

    public abstract class AGesture {
        public virtual void OnEvent(AGestureEvent gestureEvent) {
        }
    }

    public class CustomGesture : AGesture {
    }

    public class WheelGesture : AGesture {
    }

    public class MouseMoveGesture : AGesture {
    }

    /// <summary>Runs the action on a tap: down, then up without moving away. Without an action it only eats the tap.</summary>
    public class SimpleClickGesture : AGesture {
        /// <summary>
        /// The largest distance between down and later positions that still counts as a tap, in the
        /// events' coordinate units.
        /// </summary>
        private const float MaxMove = 10;

        private readonly Action? _action;
        /// <summary>
        /// Where the finger went down; null once no tap is possible.
        /// </summary>
        private Vector2? _down;

        public SimpleClickGesture(Action? action = null) {
            _action = action;
        }

        public override void OnEvent(AGestureEvent gestureEvent) {
            switch (gestureEvent) {
                case FingerDownEvent e:
                    _down = (e.X, e.Y);
                    break;
                case FingerMoveEvent e:
                    // Moving more than MaxMove away drops the tap for good, even if the finger
                    // returns; down at (0, 0) then a move to (11, 0) clears it.
                    if (_down != null && (_down.Value - (e.X, e.Y)).Length() > MaxMove)
                        _down = null;
                    break;
                case FingerUpEvent e:
                    // An up with no earlier down, or more than MaxMove away, is not a tap;
                    // PointerId is not compared, so any pointer's events count.
                    var tap = _down != null && (_down.Value - (e.X, e.Y)).Length() <= MaxMove;
                    _down = null;
                    if (tap)
                        _action?.Invoke();
                    break;
                case FingerCancelEvent:
                    // A cancel drops the pending tap.
                    _down = null;
                    break;
            }
        }
    }
}
