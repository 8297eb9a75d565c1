// Stand-in for Mono.Android's input types: MotionEvent, KeyEvent, Android.Views.InputMethods and Android.Text.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    [Flags]
    public enum MetaKeyStates { None = 0, ShiftOn = 1 }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    [Flags]
    public enum KeyEventFlags { None = 0, SoftKeyboard = 2 }

    public enum Keycode
    {
        Unknown = 0, Back = 4, Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Period = 56, Space = 62, Enter = 66, Del = 67, At = 77,
    }

    // Coordinates are pixels in the view the event is dispatched to.
    public sealed class MotionEvent : Java.Lang.Object
    {
        private float _x, _y;

        public MotionEventActions Action { get; set; }
        public long DownTime { get; private init; }
        public long EventTime { get; private init; }

        public float GetX() => _x;
        public float GetY() => _y;
        public void OffsetLocation(float deltaX, float deltaY) => (_x, _y) = (_x + deltaX, _y + deltaY);
        /// <summary>
        /// Does nothing here; Android returns the event to a pool, and the event must not be used
        /// after recycling.
        /// </summary>
        public void Recycle() { }

        /// <summary>
        /// The meta state is dropped here, unlike Android, which keeps it on the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
            => new() { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y };

        public static MotionEvent Obtain(MotionEvent other) => (MotionEvent)other.MemberwiseClone();
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) => (Action, KeyCode) = (action, code);

        // ACTION_MULTIPLE carrying a string, as an input method commits text.
        public KeyEvent(long time, string? characters, int deviceId, KeyEventFlags flags) => (Action, Characters) = (KeyEventActions.Multiple, characters);

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public string? Characters { get; }

        /// <summary>
        /// Only digits, lower-case letters, space, period and at are mapped, with no meta state for
        /// upper case; any other key gives 0, where Android's key character map covers more keys.
        /// </summary>
        public int UnicodeChar => KeyCode switch
        {
            >= Keycode.Num0 and <= Keycode.Num9 => '0' + (KeyCode - Keycode.Num0),
            >= Keycode.A and <= Keycode.Z => 'a' + (KeyCode - Keycode.A),
            Keycode.Space => ' ', Keycode.Period => '.', Keycode.At => '@',
            _ => 0,
        };
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager() { }
        public bool ShowSoftInput(View? view, ShowFlags flags) => view != null;
        public bool HideSoftInputFromWindow(Android.OS.IBinder? windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, ClassPhone = 3, TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80, TextFlagMultiLine = 0x20000 }

    public interface IEditable : Java.Lang.ICharSequence { }

    internal sealed class Editable : Java.Lang.Object, IEditable
    {
        private readonly string _text;
        public Editable(string text) => _text = text;
        public int Length() => _text.Length;
        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _text.GetEnumerator();
        public override string ToString() => _text;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char>? text, int start, int before, int after) => (Text, Start, BeforeCount, AfterCount) = (text, start, before, after);
        public IEnumerable<char>? Text { get; } // the whole text: its ToString() is that text
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable? editable) => Editable = editable;
        public IEditable? Editable { get; }
    }

    public class TextUtils : Java.Lang.Object
    {
        public sealed class TruncateAt : Java.Lang.Enum
        {
            private TruncateAt(string name) : base(name) { }
            public static TruncateAt End { get; } = new("END");
            public static TruncateAt Marquee { get; } = new("MARQUEE");
        }
    }
}
