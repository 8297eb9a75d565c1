using System;
using System.Collections.Generic;

namespace Widgets.Core {
    /// <summary>Named widget styles. The theme made last is the one in use.</summary>
    public class Theme {
        public static Theme? Current { get; private set; }

        private readonly Dictionary<string, AStyle> _styles = new Dictionary<string, AStyle>();

        public Theme() {
            Current = this;
        }

        public void Add(AStyle style) => _styles[style.Name] = style;

        public void Apply(AWidget widget, string? styleId) {
            if (styleId != null && _styles.TryGetValue(styleId, out var style))
                style.Apply(widget);
        }
    }

    public abstract class AStyle {
        public readonly string Name;

        protected AStyle(string name) {
            Name = name;
        }

        public abstract void Apply(AWidget widget);
    }

    public class Style<T> : AStyle where T : AWidget {
        private readonly Style<T>? _baseStyle;
        private readonly List<Action<T>> _setters = new List<Action<T>>();

        public Style() : this("", null) {
        }

        public Style(string name, Style<T>? baseStyle) : base(name) {
            _baseStyle = baseStyle;
        }

        public Style<T> Add<TV>(Func<T, BindableValue<TV>> property, TV value) {
            _setters.Add(w => property(w).Value = value);
            return this;
        }

        public override void Apply(AWidget widget) {
            if (widget is not T w)
                return;

            _baseStyle?.Apply(w);
            foreach (var it in _setters)
                it(w);
        }
    }
}
