/*
 * Builds a bottom bar of three tab buttons, with a count badge layered over the middle tab, and
 * keeps the badge in step with CartInfo. The constructor creates the badge circle and text once
 * and keeps them in fields. This lets UpdateWidgets later show, hide and relabel them without
 * rebuilding the bar.
 */
using System;
using System.Linq;
using Widgets.Core;
using Widgets.Ext;

using static Widgets.Ext.LayoutParamsUtils;
using static Widgets.Core.ImmutableListExt;

namespace CalroVio.NewPages
{
	/// <summary>
	/// Меню снизу - сканер, корзинка с числом, персонажка.
	/// </summary>
	internal class BottomMenuWidget : OverflowWidget
	{
		public const float ContentHeight = 49;
		int _cartCount;
		readonly BorderWidget _red;
		readonly TextWidget _count;
		
		public BottomMenuWidget(
			ImageRepository imageRepository,
			Services.IPlatformInfo platformInfo,
			Action? openScanner, Action? openCart, Action? openProfile)
		{
			// The bar's height adds this bottom inset to ContentHeight, while the tab row stays
			// ContentHeight tall at the top, so the inset area holds only the background.
			var safeBottom = (float)platformInfo.SafeAreaInsetsBottom;
			var back = new BorderWidget
			{
				// Радиус закругления на 6 больше, так как тень
				FillColor = (255, 255, 255),
				Radius = 6,
				LayoutParams = new LayoutParams().WithBottom(-6),
			};
			var tab1 = CreateTabButton(imageRepository, openScanner, 
				"tab_barcode_gray.png", "tab_barcode_blue.png");
			var tab2 = CreateTabButton(imageRepository, openCart, 
				"tab_cart_gray.png", "tab_cart_blue.png");
			var tab3 = CreateTabButton(imageRepository, openProfile, 
				"tab_person_gray.png", "tab_person_blue2.png");
			_red = new BorderWidget
			{
				FillColor = (220, 78, 65),
				Radius = 7,
				Padding = 1,
				LayoutParams = new LayoutParams().WithSize(16,16).WithRight(0).WithTop(0),
			};
			_count = new TextWidget
			{
				TextColor = (255, 255, 255),
				FontSize = 9,
				Font = imageRepository.OpenSans600,
				LayoutParams = new LayoutParams().WithSize(26,26).WithRight(-5).WithTop(-5),
			};
			// Appends a 32x32 overlay holding the badge circle and its number to the middle tab's
			// existing children.
			tab2.Widgets = tab2.Widgets.Concat(new AWidget[]{
				new OverflowWidget
				{
					LayoutParams = new LayoutParams().WithSize(32,32),
					Widgets = (_red, _count),
				}}).ToImmutableList();

			var content = new HorizontalGridWidget
			{
				LayoutParams = new LayoutParams().WithHeight(ContentHeight).WithTop(0),
				Widgets = (tab1, tab2, tab3),
			};
			LayoutParams = new LayoutParams().WithHeight(ContentHeight+safeBottom).WithBottom(0);
			Widgets = (back, content);
			
			UpdateWidgets();
		}

		/// <summary>
		/// Without an action the tab is a plain image that shows the active icon, not the inactive
		/// one a button would show.
		/// </summary>
		static OverflowWidget CreateTabButton(ImageRepository imageRepository, Action? action,
			string inactiveIcon, string activeIcon)
		{
			// Вкладка без действия не кликабельна.
			if (action == null)
				return new OverflowWidget
				{
					Widgets = new ImageWidget
					{
						Image = imageRepository.GetImage(activeIcon),
						LayoutParams = new LayoutParams().WithSize(28, 28),
					},
				};

			return new OverflowWidget
			{
				Widgets = new ButtonWidget
				{
					Icon = imageRepository.GetImage(inactiveIcon),
					IconSize = (28f, 28f),
					ClickAction = action,
				},
			};
		}

		/// <summary>
		/// Each assignment refreshes the badge, even when the value is unchanged.
		/// </summary>
		public int CartInfo
		{
			get => _cartCount;
			set
			{
				_cartCount = value;
				UpdateWidgets();
			}
		}
		void UpdateWidgets()
		{
			// Only zero hides the badge, and any other count, negative included, is shown as its
			// decimal text.
			if (_cartCount == 0)
			{
				_red.Visible = false;
				_count.Visible = false;
				return;
			}

			_red.Visible = true;
			_count.Visible = true;
			_count.Text = _cartCount.ToString();
		}
	}
}
