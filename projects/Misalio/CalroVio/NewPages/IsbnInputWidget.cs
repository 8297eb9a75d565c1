/*
 * Wraps a text input with a search button and a clear button. Typed text is cut down to digits and
 * X, at most 13 characters, written back with the selection kept in range, and then passed to the
 * textChanged callback; the search button passes the raw current text. EnterText inserts text at
 * the selection for the quick keys.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
    class IsbnInputWidget : OverflowWidget
    {
        private readonly BorderWidget _inputBg;
        private readonly TextInputWidget _input;
        private readonly Action<string> _textChanged;
        private readonly Action<string> _search;
        private readonly ButtonWidget _clear;

        public string? Text { get => _input.Text; set => _input.Text = value; }

        public bool Focused { get => _input.Focused; set => _input.Focused = value; }

        public IsbnInputWidget(ImageRepository imageRepository, Action<string> textChanged, Action<string> search)
        {
            _textChanged = textChanged;
            _search = search;

            _inputBg = new BorderWidget()
            {
                FillColor = new RgbaColor(242, 245, 250),
                Radius = 6,
                StrokeColor = ImageRepository.ColorBlueMain
            };

            _input = new TextInputWidget
            {
                Hint = "Enter ISBN manually",
                LayoutParams = new LayoutParams().WithLeft(42),
                InputType = TextInputWidget.InputTypes.ISBN
            };
            _input.TextValue.Add(OnTextChanged);
            _input.FocusedValue.Add(OnFocusChanged);

            var searchButton = new ButtonWidget
            {
                Icon = imageRepository.GetImage("search.png"),
                IconSize = new Vector2(24f, 24f),
                BorderRadius = 6,
                LayoutParams = new LayoutParams().WithLeft(0).WithSize(40, 40)
            };

            searchButton.Command.Add(OnSearchCommand);

            _clear = new ButtonWidget
            {
                Visible = false,
                TextColor=RgbaColor.White,
                Icon = imageRepository.GetImage("clear_all_text.png"),
                IconSize = new Vector2(40f, 40f),
                BorderRadius = 6,
                LayoutParams = new LayoutParams().WithRight(0).WithSize(40,40),
            };
            _clear.Command.Add(OnClearTextCommand);

            Widgets = new AWidget[] { _inputBg, searchButton, _input, _clear };
        }

        private void OnClearTextCommand()
        {
            _input.Text = "";
        }

        private void OnSearchCommand()
        {
            _search(_input.Text??"");
        }

        /// <summary>
        /// Empty text hides the clear button and is not reported. Example: "978-0 13" becomes
        /// "978013", which replaces the input text and is reported. The selection is clamped to the
        /// shorter length.
        /// </summary>
        private async void OnTextChanged(string v)
        {
            await Task.Delay(1);
            if (string.IsNullOrEmpty(v))
            {
                _clear.Visible = false;
            }
            else
            {
                _clear.Visible = true;                
                // Lowercase x passes through as typed; only the first 13 allowed characters are
                // kept.
                string v2 = string.Concat(v.Where(c => char.IsDigit(c) || c == 'x' || c == 'X').Take(13));
                if (v2 != v)
                {
                    (int start, int end) = _input.Selection;
                    _input.Text = v2;
                    _input.Selection = (Math.Min(start, v2.Length), Math.Min(end, v2.Length));
                }
                _textChanged(v2);
            }
        }

        private void OnFocusChanged(bool value)
        {
            // A 1-unit border shows only while the input has focus.
            _inputBg.StrokeThickness = value ? 1 : 0;
        }

        /// <summary>
        /// Replaces the selected range with the given text and puts the cursor after it. Example:
        /// "12345" with selection (2,4) and "978" gives "12"+"978"+"5" = "129785" with the cursor
        /// at 5. A start past the end appends.
        /// </summary>
        public void EnterText(string enter)
        {
            (int selectionStart, int selectionEnd) = _input.Selection;
            string t = _input.Text??"";
            string before = selectionStart < t.Length ? t.Substring(0, selectionStart) : t;
            string after = selectionEnd < t.Length ? t.Substring(selectionEnd) : "";
            _input.Text = before + enter + after;
            int selection = before.Length + enter.Length;
            _input.Selection = (selection, selection);         
        }
    }
}
