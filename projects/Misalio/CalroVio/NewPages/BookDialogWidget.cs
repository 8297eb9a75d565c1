/*
 * Shows a modal card with a book's cover, title, ISBN-13, ISBN-10 and earnings line, plus an
 * add-to-cart button and a close cross. Info is set before the dialog is shown. Confirming passes
 * the stored book's ISBN13 to the confirm callback. The cross or a click outside the card calls
 * the cancel callback. Both paths clear the stored book and hide the widget.
 */
using Widgets.Core;
using Widgets.Ext;
namespace CalroVio.NewPages;

internal class BookDialogWidget : OverflowWidget {
	public static readonly RgbaColor TextColor1 = new(0, 0, 0, 204);
	public static readonly RgbaColor TextColor2 = new(0, 0, 0, 102);

	readonly ImageRepository _imageRepository;
	readonly Action<ISBN> _onConfirmBook;
	readonly Action _onCancelBook;
	readonly ImageWidget _image;
	readonly TextWidget _title;
	readonly TextWidget _youEarn;
	readonly TextWidget _isbn13;
	readonly TextWidget _isbn10;
	BookViewModel? _info;

	public BookDialogWidget(ImageRepository imageRepository, Action<ISBN> onConfirmBook, Action onCancelBook) {
		_imageRepository = imageRepository;
		_onConfirmBook = onConfirmBook;
		_onCancelBook = onCancelBook;

		var borderWidget = new BorderWidget {
			Radius = 6,
			FillColor = new(255, 255, 255)
		};

		_image = new() {
			ImageAlignment = ImageAlignment.FillHorizontal,
			LayoutParams = new LayoutParams().WithWidth(70)
		};

		_title = new() {
			TextColor = TextColor1,
			FontSize = 16,
			Ellipsize = true,
			HorizontalTextAlignment = TextAlignment.Left,
			LayoutParams = new LayoutParams().WithRight(25),
		};

		_youEarn = new() {
			TextColor = TextColor1,
			FontSize = 14,
			Font = imageRepository.OpenSans600,
			HorizontalTextAlignment = TextAlignment.Left
		};

		var verticalGridWidget = new VerticalGridWidget {
			Widgets = [
				_title,
				CreateTextPair("ISBN13: ", out _isbn13),
				CreateTextPair("ISBN10: ", out _isbn10),
				_youEarn
			]
		};

		var contentWidget = new HorizontalGridWidget {
			Spacing = 5,
			LayoutParams = new LayoutParams().WithHeight(85),
			Widgets = [
				_image,
				verticalGridWidget
			]
		};

		var buttonWidget1 = new ButtonWidget {
			Text = "Add to cart",
			TextColor = new(255, 255, 255),
			BorderFillColor = ImageRepository.ColorBlueMain,
			BorderRadius = 6,
			LayoutParams = new LayoutParams().WithHeight(48),
			ClickAction = OnConfirmBook
		};

		var verticalGridWidget2 = new VerticalGridWidget {
			Padding = 15,
			Spacing = 20,
			Widgets = [
				contentWidget,
				buttonWidget1
			]
		};

		var buttonWidget2 = new ButtonWidget {
			Icon = imageRepository.GetImage("close_dialog_cross.png"),
			LayoutParams = new LayoutParams()
				.WithSize(30, 30)
				.WithTop(10)
				.WithRight(10),
			ClickAction = OnCancel
		};

		// The click gesture on the card absorbs taps inside it, so only taps on the surrounding
		// area reach the outer gesture that cancels the dialog.
		var overflowWidget = new OverflowWidget {
			Gestures = {
				new SimpleClickGesture()  // Eat the click
			},
			Widgets = [
				borderWidget,
				verticalGridWidget2,
				buttonWidget2,
			],
			LayoutParams = new LayoutParams()
				.WithTop(69)
				.WithHeight(183)
				.WithLeft(15)
				.WithRight(15)
		};

		Widgets = overflowWidget;
		Gestures.Add(new SimpleClickGesture(OnCancel));  // To get rid of everything
	}

	// Private

	void OnConfirmBook() {
		// With no book set, the confirm callback is skipped, but the dialog still resets and
		// hides.
		if (_info is not null) {
			_onConfirmBook(Info!.ISBN13);
		}
		_info = null;
		Visible = false;
	}

	/// <summary>
	/// Unlike confirm, the cancel callback runs whether or not a book is set.
	/// </summary>
	void OnCancel() {
		_onCancelBook();
		_info = null;
		Visible = false;
	}

	/// <summary>
	/// Builds a row with a grey label followed by an empty value text. The value widget is returned
	/// through the out parameter so the constructor can store it in a readonly field and fill it
	/// later from Info. Because those fields are readonly, this method is only usable for them from
	/// within the constructor.
	/// </summary>
	HorizontalGridWidget CreateTextPair(string name, out TextWidget value) {
		var textWidget1 = new TextWidget {
			Text = name,
			TextColor = TextColor2,
			FontSize = 14,
			HorizontalTextAlignment = TextAlignment.Left
		};

		_imageRepository.Hug(textWidget1);

		value = new TextWidget {
			TextColor = TextColor1,
			FontSize = 14,
			HorizontalTextAlignment = TextAlignment.Left
		};

		return new HorizontalGridWidget {
			Widgets = [
				textWidget1,
				value,
			]
		};
	}

	// Public
	
	public BookViewModel? Info {
		get => _info;
		set {
			_info = value;
			// Assigning null only clears the stored book, so the texts and image keep showing the
			// previous book until the next assignment.
			if (value is not null) {
				_title.Text = value.Title;
				_isbn13.Text = value.ISBN13.Value;
				_isbn10.Text = value.ISBN10.Value;
				_youEarn.Text = value.YouEarnText;
				LoadImage();
			}
		}
	}
	
	// Private

	async void LoadImage() {
		_image.Image = null;
		var url = _info?.ImageUrl;
		// A missing or empty URL leaves the cover blank, since it was cleared just above.
		if (string.IsNullOrEmpty(url)) {
			return;
		}
		var image = await _imageRepository.LoadImageAsync(url);

		// Reading _info again after the await discards the result if the dialog was closed (info
		// is null) or was given a book with a different URL in the meantime.
		if (_info?.ImageUrl == url) {  // Still waiting for image
			_image.Image = image;
		}
	}
}
