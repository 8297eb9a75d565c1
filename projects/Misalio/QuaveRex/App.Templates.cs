/*
 * Builds the app's control templates in code. Each nested class's LoadDataTemplate creates a fresh
 * view tree whose bindings read properties of the templated control through FromParent, so the
 * control supplies texts, icons, flags and commands while the template supplies layout and colors.
 * Tappable connects a tap to one of that control's commands, which is how buttons, pickers,
 * dialogs and checkboxes respond to input.
 */
using Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace QuaveRex
{
	public partial class App
	{
		static Binding FromParent(string path) => new Binding(path, source: RelativeBindingSource.TemplatedParent);

		/// <summary>
		/// The tap's Command is read from commandPath on the templated control, and no
		/// CommandParameter is set, so the command receives null. The same view is returned, so a
		/// call can wrap a view inline.
		/// </summary>
		static View Tappable(View view, string commandPath)
		{
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, FromParent(commandPath));
			view.GestureRecognizers.Add(tap);
			return view;
		}

		class TextBoxTemplate
		{
			public App root;

			public object LoadDataTemplate()
			{
				var label = new Label { FontSize = 12, TextColor = Colors.Gray };
				label.SetBinding(Label.TextProperty, FromParent("Label"));

				var entry = new Entry();
				// This binding is two-way, so typing writes back to the control's Text; the other
				// bindings flow only from the control into the entry.
				entry.SetBinding(Entry.TextProperty, new Binding("Text", BindingMode.TwoWay, source: RelativeBindingSource.TemplatedParent));
				entry.SetBinding(Entry.PlaceholderProperty, FromParent("Placeholder"));
				entry.SetBinding(Entry.KeyboardProperty, FromParent("Keyboard"));
				entry.SetBinding(Entry.IsPasswordProperty, FromParent("IsPassword"));

				return new StackLayout { Spacing = 2, Children = { label, entry } };
			}
		}

		class PickerButtonTemplate
		{
			public App root;

			public object LoadDataTemplate()
			{
				var label = new Label { FontSize = 12, TextColor = Colors.Gray };
				label.SetBinding(Label.TextProperty, FromParent("Label"));

				var text = new Label { FontSize = 16 };
				text.SetBinding(Label.TextProperty, FromParent("Text"));
				text.SetBinding(Label.TextColorProperty, FromParent("TextColor"));

				return Tappable(new StackLayout { Spacing = 2, Children = { label, text } }, "ShowDialogCommand");
			}
		}

		class PickerDialogTemplate
		{
			public App root;

			public object LoadDataTemplate()
			{
				var title = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, Margin = new Thickness(20, 10) };
				title.SetBinding(Label.TextProperty, FromParent("Title"));

				var items = new ItemsControl
				{
					ItemTemplate = new DataTemplate(() =>
					{
						var item = new Label { FontSize = 16, Margin = new Thickness(20, 10) };
						// Each item label binds to the item itself through ".", and tapping it
						// sends that item as the parameter of SelectItemAndHideCommand.
						item.SetBinding(Label.TextProperty, new Binding("."));
						var tap = new TapGestureRecognizer();
						tap.SetBinding(TapGestureRecognizer.CommandProperty, FromParent("SelectItemAndHideCommand"));
						tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
						item.GestureRecognizers.Add(tap);
						return item;
					})
				};
				items.SetBinding(ItemsControl.ItemsSourceProperty, FromParent("Items"));

				var dialog = new StackLayout { BackgroundColor = Colors.White, VerticalOptions = LayoutOptions.Center, Children = { title, new ScrollView { Content = items } } };
				dialog.SetBinding(VisualElement.HeightRequestProperty, FromParent("DialogHeight"));

				var background = Tappable(new BoxView { Color = new Color(0f, 0f, 0f, 0.4f) }, "HideDialogCommand");
				// Grid children without row or column definitions share one cell. The dimming
				// background, added first, fills that cell, and the dialog, added later, is
				// centered on top of it; DialogHeight sets the dialog's requested height, and the
				// ScrollView scrolls a list longer than that.
				return new Grid { Children = { background, dialog } };
			}
		}

		class BorderSecondaryTemplate
		{
			public App root;

			/// <summary>
			/// The 2-unit padding leaves the grid's color showing around the white
			/// ContentPresenter, which draws a colored border around the control's content.
			/// </summary>
			public object LoadDataTemplate() => new Grid { Padding = 2, BackgroundColor = new Color(0.32156864f, 0.74509805f, 1f, 1f), Children = { new ContentPresenter { BackgroundColor = Colors.White } } };
		}

		class ButtonSecondaryTemplate
		{
			public App root;

			/// <summary>
			/// Builds nothing itself and returns root's own LoadDataTemplate result, so root must
			/// be assigned before this runs.
			/// </summary>
			public object LoadDataTemplate() => root.LoadDataTemplate();
		}

		class ButtonPrimaryTemplate
		{
			public App root;

			public object LoadDataTemplate()
			{
				var caption = new Label { TextColor = Colors.White, FontSize = 16, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
				caption.SetBinding(Label.TextProperty, FromParent("Text"));

				return Tappable(new Grid { BackgroundColor = new Color(0.32156864f, 0.70196078f, 1f, 1f), Children = { caption } }, "AnimatedCommand");
			}
		}

		class CheckboxImageTemplate
		{
			public App root;

			public object LoadDataTemplate()
			{
				var checkedImage = new Image();
				checkedImage.SetBinding(Utils.ImageUtils.ResourceProperty, FromParent("TrueIcon"));
				checkedImage.SetBinding(VisualElement.IsVisibleProperty, FromParent("Checked"));

				var uncheckedImage = new Image();
				uncheckedImage.SetBinding(Utils.ImageUtils.ResourceProperty, FromParent("FalseIcon"));
				// checkedImage's visibility follows Checked directly, while uncheckedImage's
				// follows Checked passed through InvertBoolExtension. Both images share one grid
				// cell, and a tap runs ToggleCommand.
				uncheckedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Checked", converter: new Utils.InvertBoolExtension(), source: RelativeBindingSource.TemplatedParent));

				return Tappable(new Grid { Children = { checkedImage, uncheckedImage } }, "ToggleCommand");
			}
		}

		class LoadingTemplate
		{
			public App root;

			/// <summary>
			/// Covers what it is laid over with white at 0.8 opacity and a fixed caption.
			/// LoadingWithTextTemplate differs only in binding the caption to Text.
			/// </summary>
			public object LoadDataTemplate() => new Grid
			{
				BackgroundColor = new Color(1f, 1f, 1f, 0.8f),
				Children = { new Label { Text = "LOADING", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center } }
			};
		}

		class LoadingWithTextTemplate
		{
			public App root;

			public object LoadDataTemplate()
			{
				var text = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
				text.SetBinding(Label.TextProperty, FromParent("Text"));
				return new Grid { BackgroundColor = new Color(1f, 1f, 1f, 0.8f), Children = { text } };
			}
		}

		class NoInternetTemplate
		{
			public App root;

			public object LoadDataTemplate() => CreateNoInternetTemplateContent();
		}
	}
}
