/*
 * Shows a check icon next to a title, both clickable, and flips a boolean state on each click
 * while reporting it to an optional callback.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages
{
	internal class CheckboxWidget : HorizontalStackWidget
	{
		readonly ButtonWidget _image;
		readonly ImageRepository _imageRepository;
		readonly Action<bool>? _changed;
		bool _checked;

		public bool Checked
		{
			get => _checked;
			set
			{
				_checked = value;
				UpdateCheckbox();
			}
		}
		
		public CheckboxWidget(ImageRepository imageRepository, string title, Action<bool>? changed)
		{
			_imageRepository = imageRepository;
			_changed = changed;
			_image = new ButtonWidget
			{
				LayoutParams = new LayoutParams().WithSize(22,22).WithLeft(0),
				ClickAction = Toggle,
			};
			var text = new ButtonWidget
			{
				Text = title,
				TextColor = (255, 255, 255),
				ClickAction = Toggle,
			};
			// The title's width is fixed to its measured text width, the first item of the
			// MeasureText result.
			text.LayoutParams = new LayoutParams()
				.WithWidth(imageRepository.MeasureText(text).Item1);
			Spacing = 10f;
			LayoutParams = new LayoutParams().WithHeight(22);
			Widgets = (_image, text);

			UpdateCheckbox();
		}

		/// <summary>
		/// Goes through the Checked setter so the icon updates before the callback fires, while
		/// setting Checked from outside never calls the callback.
		/// </summary>
		void Toggle()
		{
			Checked = !Checked;
			_changed?.Invoke(Checked);
		}

		void UpdateCheckbox()
		{
			if (_checked)
			{
				_image.Icon = _imageRepository.GetImage("ic_check_box_white_48dp.png");
			}
			else
			{
				_image.Icon = _imageRepository.GetImage("ic_check_box_outline_blank_white_48dp.png");
			}
		}
	}
}
