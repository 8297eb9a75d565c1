namespace Widgets.Core {
    public enum TextAlignment {
        Center,
        Left,
        Right,
        Top,
        Bottom,
        TopLeft,
        start,
    }

    public class TextWidget : AWidget {
        public readonly BindableValue<string> TextValue = new BindableValue<string>("");
        public readonly BindableValue<RgbaColor> TextColorValue = new BindableValue<RgbaColor>(RgbaColors.Black);
        public readonly BindableValue<float> TextSizeValue = new BindableValue<float>(14);
        public readonly BindableValue<IFont?> FontValue = new BindableValue<IFont?>(null);
        public readonly BindableValue<TextAlignment> HorizontalTextAlignmentValue = new BindableValue<TextAlignment>(TextAlignment.Center);
        public readonly BindableValue<TextAlignment> VerticalTextAlignmentValue = new BindableValue<TextAlignment>(TextAlignment.Center);
        public readonly BindableValue<bool> MultilineValue = new BindableValue<bool>(false);
        public readonly BindableValue<bool> EllipsizeValue = new BindableValue<bool>(false);

        public string Text {
            get => TextValue.Value;
            set => TextValue.Value = value;
        }

        public RgbaColor TextColor {
            get => TextColorValue.Value;
            set => TextColorValue.Value = value;
        }

        public float TextSize {
            get => TextSizeValue.Value;
            set => TextSizeValue.Value = value;
        }

        public float FontSize {
            get => TextSize;
            set => TextSize = value;
        }

        public IFont? Font {
            get => FontValue.Value;
            set => FontValue.Value = value;
        }

        public TextAlignment HorizontalTextAlignment {
            get => HorizontalTextAlignmentValue.Value;
            set => HorizontalTextAlignmentValue.Value = value;
        }

        public TextAlignment VerticalTextAlignment {
            get => VerticalTextAlignmentValue.Value;
            set => VerticalTextAlignmentValue.Value = value;
        }

        public bool Multiline {
            get => MultilineValue.Value;
            set => MultilineValue.Value = value;
        }

        public bool Ellipsize {
            get => EllipsizeValue.Value;
            set => EllipsizeValue.Value = value;
        }
    }

    public class TextInputWidget : AWidget {
        public enum InputTypes {
            Text,
            ISBN,
            Password,
            Phone,
            Email,
        }

        public readonly BindableValue<string> TextValue = new BindableValue<string>("");
        public readonly BindableValue<string> HintValue = new BindableValue<string>("");
        public readonly BindableValue<bool> FocusedValue = new BindableValue<bool>(false);
        public readonly BindableValue<(int, int)> SelectionValue = new BindableValue<(int, int)>((0, 0));
        public readonly BindableValue<InputTypes> InputTypeValue = new BindableValue<InputTypes>(InputTypes.Text);
        public readonly BindableValue<float> TextSizeValue = new BindableValue<float>(14);
        public readonly BindableValue<RgbaColor> TextColorValue = new BindableValue<RgbaColor>(RgbaColors.Black);
        public readonly BindableValue<IFont?> FontValue = new BindableValue<IFont?>(null);
        public readonly Callback EditAccepted = new Callback();
        public readonly Callback SelectAll = new Callback();

        public string? Text {
            get => TextValue.Value;
            set => TextValue.Value = value ?? "";
        }

        public string Hint {
            get => HintValue.Value;
            set => HintValue.Value = value;
        }

        public bool Focused {
            get => FocusedValue.Value;
            set => FocusedValue.Value = value;
        }

        public (int, int) Selection {
            get => SelectionValue.Value;
            set => SelectionValue.Value = value;
        }

        public InputTypes InputType {
            get => InputTypeValue.Value;
            set => InputTypeValue.Value = value;
        }
    }

    public class TextMultilineInputWidget : AWidget {
        public readonly BindableValue<string> TextValue = new BindableValue<string>("");
        public readonly BindableValue<string> HintValue = new BindableValue<string>("");
        public readonly BindableValue<float> TextSizeValue = new BindableValue<float>(14);
        public readonly BindableValue<RgbaColor> TextColorValue = new BindableValue<RgbaColor>(RgbaColors.Black);
        public readonly BindableValue<IFont?> FontValue = new BindableValue<IFont?>(null);
        public readonly Callback ClearFocus = new Callback();
        public readonly Callback RequestFocus = new Callback();
        public readonly Callback SelectAll = new Callback();

        public string Text {
            get => TextValue.Value;
            set => TextValue.Value = value;
        }
    }
}
