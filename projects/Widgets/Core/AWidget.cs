/*
 * Defines the base widget model and a few basic widget kinds. Each property is backed by a public
 * BindableValue, so views subscribe to the *Value fields while code sets the plain properties;
 * setting an equal value raises no change. A RootWidget keeps its content sized to itself, and
 * setting StyleId applies the current theme's style to the widget.
 */
using System.Collections.Generic;

namespace Widgets.Core {
    public abstract class AWidget {
        public readonly BindableValue<Vector2> PositionValue = new BindableValue<Vector2>();
        public readonly BindableValue<Vector2> SizeValue = new BindableValue<Vector2>();
        public readonly BindableValue<bool> VisibleValue = new BindableValue<bool>(true);
        /// <summary>
        /// Starts as null.
        /// </summary>
        public readonly BindableValue<LayoutParams> LayoutParamsValue = new BindableValue<LayoutParams>(null);
        public readonly BindableValue<string?> StyleIdValue = new BindableValue<string?>(null);

        protected AWidget() {
            // Runs only when StyleId changes; with no current theme, nothing is applied.
            StyleIdValue.Changed += () => Theme.Current?.Apply(this, StyleId);
        }

        /// <summary>
        /// Subclasses add their gestures here, as ButtonWidget does in its constructor.
        /// </summary>
        public List<AGesture> Gestures { get; } = new List<AGesture>();

        public Vector2 Position {
            get => PositionValue.Value;
            set => PositionValue.Value = value;
        }

        public Vector2 Size {
            get => SizeValue.Value;
            set => SizeValue.Value = value;
        }

        public float X {
            get => Position.X;
            // Each setter replaces the whole Position, so PositionValue fires once; setting X = 5
            // on (1, 2) gives (5, 2).
            set => Position = new Vector2(value, Position.Y);
        }

        public float Y {
            get => Position.Y;
            set => Position = new Vector2(Position.X, value);
        }

        public float Width {
            get => Size.X;
            set => Size = new Vector2(value, Size.Y);
        }

        public float Height {
            get => Size.Y;
            set => Size = new Vector2(Size.X, value);
        }

        public bool Visible {
            get => VisibleValue.Value;
            set => VisibleValue.Value = value;
        }

        public LayoutParams LayoutParams {
            get => LayoutParamsValue.Value;
            set => LayoutParamsValue.Value = value;
        }

        public string? StyleId {
            get => StyleIdValue.Value;
            set => StyleIdValue.Value = value;
        }
    }

    public class ContainerWidget : AWidget {
        public readonly BindableValue<ImmutableList<AWidget>> WidgetsValue = new BindableValue<ImmutableList<AWidget>>(ImmutableList<AWidget>.Empty);

        public ImmutableList<AWidget> Widgets {
            get => WidgetsValue.Value;
            // Null becomes Empty, so a list set through this property is never null.
            set => WidgetsValue.Value = value ?? ImmutableList<AWidget>.Empty;
        }
    }

    public class RootWidget : AWidget {
        public readonly BindableValue<AWidget?> ContentValue = new BindableValue<AWidget?>(null);
        public readonly BindableValue<bool> IsClosedValue = new BindableValue<bool>(false);
        public readonly Callback CloseCallback = new Callback();

        /// <summary>
        /// Both hooks call SizeContent, so the content takes the root's size both when the root
        /// resizes and when new content is set.
        /// </summary>
        public RootWidget() {
            SizeValue.Changed += SizeContent;
            ContentValue.Changed += SizeContent;
        }

        public AWidget? Content {
            get => ContentValue.Value;
            set => ContentValue.Value = value;
        }

        /// <summary>The content fills the window.</summary>
        private void SizeContent() {
            if (Content != null)
                Content.Size = Size;
        }
    }

    public class ScrollWidget : AWidget {
        /// <summary>
        /// Static, so one value is shared by all scroll widgets.
        /// </summary>
        public static float ScrollBarSize { get; set; }

        public readonly BindableValue<AWidget?> ContentValue = new BindableValue<AWidget?>(null);
        public readonly BindableValue<float> ScrollYValue = new BindableValue<float>(0);

        public AWidget? Content {
            get => ContentValue.Value;
            set => ContentValue.Value = value;
        }
    }

    public class WebBrowserWidget : AWidget {
        public readonly BindableValue<string?> ContentValue = new BindableValue<string?>(null);
    }

    public interface ISingleWindowHost {
        void ShowWindow(RootWidget content);
    }
}
