/*
 * Shows a fixed-position card confirming a book was added to the cart, with a framed cover
 * thumbnail, a title of up to two lines, the price and a green status line. Setting Info fills the
 * texts and starts an asynchronous cover load. LoadImage applies the loaded cover only if no newer
 * URL was requested in the meantime.
 */
using Widgets.Core;
using Widgets.Ext;
namespace CalroVio.NewPages;

internal class AddedPanelWidget : OverflowWidget {
	static readonly RgbaColor FillColor1 = new(255, 255, 255);
	static readonly RgbaColor FillColor2 = new(242, 245, 250);
	static readonly RgbaColor TextColor1 = new(40, 40, 40);
	static readonly RgbaColor TextColor2 = new(65, 189, 65);

	readonly ImageRepository _imageRepository;
	readonly ImageWidget _image;
	readonly TextWidget _title;
	readonly TextWidget _price;
	string? _imageUrl;

	public AddedPanelWidget(ImageRepository imageRepository) {
		_imageRepository = imageRepository;
		
		var borderWidget1 = new BorderWidget {
			Radius = 6,
			FillColor = FillColor1
		};
		
		// The thumbnail frame spans 15 to 65 horizontally, and the image below sits 2 units inside
		// it on every side (17 = 15 + 2, 46 = 50 - 4, 63 = 67 - 4); the title and price start at
		// 72, just right of the frame.
		var borderWidget2 = new BorderWidget {
			FillColor = FillColor2,
			Radius = 3,
			LayoutParams = new LayoutParams()
				.WithSize(50, 67)
				.WithLeft(15)
				.WithTop(11),
		};

		_image = new() {
			ImageAlignment = ImageAlignment.FillHorizontal,
			LayoutParams = new LayoutParams()
				.WithSize(46, 63)
				.WithLeft(17)
				.WithTop(13),
		};

		// The measured two-line height becomes the title's fixed height, so the multiline,
		// ellipsized title fits within roughly two lines.
		var titleMaxHeight = imageRepository.Normal.MeasureText("Wbd\nqp", 16).height;  // Used to determine the height of two lines

		_title = new() {
			TextColor = TextColor1,
			Font = imageRepository.Normal,
			FontSize = 16,
			Multiline = true,
			Ellipsize = true,
			HorizontalTextAlignment = TextAlignment.Left,
			LayoutParams = new LayoutParams()
				.WithHeight(titleMaxHeight)
				.WithLeft(72)
				.WithRight(15)
				.WithTop(8)
		};

		_price = new() {
			TextColor = TextColor1,
			FontSize = 18,
			Font = imageRepository.OpenSans600,
			HorizontalTextAlignment = TextAlignment.Left,
			LayoutParams = new LayoutParams()
				.WithSize(75, 25)
				.WithLeft(72)
				.WithTop(58)
		};

		var text3 = new TextWidget {
			Text = "Added to cart",
			TextColor = TextColor2,
			FontSize = 16,
			Multiline = true,
			Ellipsize = true,
			LayoutParams = new LayoutParams()
				.WithHeight(42)
				.WithBottom(0)
		};

		// The top of 69 and side insets of 15 match the card margins used in BookDialogWidget.
		LayoutParams = new LayoutParams()
			.WithHeight(125)
			.WithLeft(15)
			.WithRight(15)
			.WithTop(69);

		Widgets = [
			borderWidget1,
			borderWidget2,
			_image,
			_title,
			_price,
			text3
		];
	}

	// Public

	public BookViewModel? Info {
		set {
			// A null value changes nothing, so the previous title, price and image stay visible.
			if (value is not null) {
				_title.Text = value.Title;
				_price.Text = value.Price;
				LoadImage(value.ImageUrl);
			}
		}
	}

	// Private

	async void LoadImage(string url) {
		_image.Image = null;
		_imageUrl = url;
		var image = await _imageRepository.LoadImageAsync(url);

		// Comparing against the most recently requested URL stops a slower, earlier load from
		// replacing the cover of a book that was set later.
		if (_imageUrl == url) {  // Still waiting for image
			_image.Image = image;
		}
	}
}
