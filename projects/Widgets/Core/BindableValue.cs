/*
 * Provides the observable value at the core of the widget model, a parameterless callback, and a
 * two-way binding between a widget property and a platform view. BindableValue raises Changed only
 * when the new value differs by default equality. Its Subscribe overloads also call the handler
 * once right away, while Add does not. TwoWayBinding follows whichever widget is current and does
 * not echo a view's own write back to it.
 */
using System;
using System.Collections.Generic;
using Utils;

namespace Widgets.Core {
    public class BindableValue<T> {
        private T _value;

        public event Action? Changed;

        public BindableValue() : this(default!) {
        }

        public BindableValue(T value) {
            _value = value;
        }

        public T Value {
            get => _value;
            set {
                // Equal values are ignored, so a handler that sets the same value again does not
                // loop; setting 3 when the value is 3 fires nothing.
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;

                _value = value;
                Changed?.Invoke();
            }
        }

        public bool TrySetValue(object? value) {
            // Accepts any object, as the views' Widget setters pass. A matching type is set, and
            // null is set only where T allows null; anything else returns false and leaves the
            // value unchanged.
            if (value is T v) {
                Value = v;
                return true;
            }

            if (value == null && default(T) == null) {
                Value = default!;
                return true;
            }

            return false;
        }

        public IDisposable Add(Action<T> handler) {
            // The handler reads _value when the event fires, so it sees the newly set value.
            Action changed = () => handler(_value);
            Changed += changed;
            // Disposing removes the handler again.
            return new ActionDisposable(() => Changed -= changed);
        }

        public IDisposable Subscribe(Action handler) {
            Changed += handler;
            handler();
            return new ActionDisposable(() => Changed -= handler);
        }

        public IDisposable Subscribe(Action<T> handler) {
            var result = Add(handler);
            handler(_value);
            return result;
        }

        public void Subscribe(Action handler, CompositeDisposable disposables)
            => disposables.Add(Subscribe(handler));

        public void Subscribe(Action<T> handler, CompositeDisposable disposables)
            => disposables.Add(Subscribe(handler));
    }

    public class Callback {
        private event Action? Fired;

        public IDisposable Add(Action handler) {
            Fired += handler;
            return new ActionDisposable(() => Fired -= handler);
        }

        public void Fire() => Fired?.Invoke();
    }

    public class TwoWayBinding<TWidget, TValue> {
        private readonly BindableValue<TWidget> _widgetValue;
        private readonly Func<TWidget, BindableValue<TValue>> _property;
        private readonly Action<TValue> _writeToView;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private bool _fromView;

        public TwoWayBinding(BindableValue<TWidget> widgetValue, Func<TWidget, BindableValue<TValue>> property, Action<TValue> writeToView) {
            _widgetValue = widgetValue;
            _property = property;
            _writeToView = writeToView;
            // Subscribe runs OnWidgetChanged at once, so a widget already present is bound
            // immediately.
            widgetValue.Subscribe(OnWidgetChanged);
        }

        private void OnWidgetChanged() {
            _disposables.Clear();
            var widget = _widgetValue.Value;
            if (widget == null)
                return;

            // Writes the current value to the view now and on each later change; the subscription
            // sits in _disposables, so a widget swap drops it.
            _property(widget).Subscribe(value => {
                if (!_fromView)
                    _writeToView(value);
            }, _disposables);
        }

        public void SetValueFromView(TValue value) {
            var widget = _widgetValue.Value;
            if (widget == null)
                return;

            // While the view's own value is written, the echo back to _writeToView is skipped;
            // finally resets the flag even if a handler throws.
            _fromView = true;
            try {
                _property(widget).Value = value;
            }
            finally {
                _fromView = false;
            }
        }
    }
}
