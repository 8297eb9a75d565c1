/*
 * Code half of checkout step three. Like InsetsPage, the constructor pads the page with the insets
 * from SubscribeInsets, and the back key goes through the same OnBackButtonPressed extension. The
 * two nested templates build each book (a 90-unit cover over its title and cost) and the
 * horizontal row that holds the books.
 */
using Microsoft.Maui.Controls;
using Services;
using Utils;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2;

public partial class CheckoutStep3Page
{
	private Entry BonusCodeEntry;

	public CheckoutStep3Page(IPlatformInfo platformInfo)
	{
		InitializeComponent();
		platformInfo.SubscribeInsets(p => Padding = p);
	}

	protected override bool OnBackButtonPressed() => this.OnBackButtonPressed(base.OnBackButtonPressed);

	// A book of the order: cover, title, price.
	private sealed class BookTemplate
	{
		public object[] parentValues;
		public CheckoutStep3Page root;

		public object LoadDataTemplate()
		{
			var book = new StackLayout { WidthRequest = 90, Spacing = 4 };
			book.Children.Add(BookImage(90, 90));
			book.Children.Add(BoundLabel("Title", null, 12));
			book.Children.Add(BoundLabel("CostTotal", "${0:0.00}"));
			return book;
		}
	}

	// The row the books stand in.
	private sealed class BooksLayoutTemplate
	{
		public object[] parentValues;
		public CheckoutStep3Page root;

		public object LoadDataTemplate() => new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
	}
}
