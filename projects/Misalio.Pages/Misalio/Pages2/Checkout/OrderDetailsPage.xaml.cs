/*
 * Builds the order details page in code: a header without a step line, a row with the count and
 * total, the Books list drawn by the Book template, and a Loading overlay.
 */
using Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Misalio.Views;
using Services;
using static Misalio.Pages2.PageParts;

namespace Misalio.Pages2.Checkout;

public class OrderDetailsPage : InsetsPage
{
   public OrderDetailsPage(IPlatformInfo platformInfo) : base(platformInfo)
   {
      InitializeComponent();
   }

   private void InitializeComponent()
   {
      var summary = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Margin = new Thickness(0, 20, 0, 0) };
      summary.Children.Add(BoundLabel("TotalCountStr", null, 18));
      summary.Children.Add(BoundLabel("TotalPrice", "${0:0.00}", 18));

      var books = new ItemsControl { ItemTemplate = new DataTemplate(Book) };
      books.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Books"));

      var layout = PageGrid(this, "Order details", "Close", 0, new ScrollView { Content = Body(summary, books) });
      Overlay(layout, new Loading(), "Loading");
   }

   /// <summary>
   /// Each item's labels bind to that item's own properties, and BookRow places the stack beside
   /// the cover.
   /// </summary>
   private static object Book()
   {
      var text = new StackLayout { Spacing = 2 };
      text.Children.Add(BoundLabel("Title", null, 16));
      text.Children.Add(BoundLabel("ISBN13", "ISBN-13: {0}"));
      text.Children.Add(BoundLabel("ISBN10", "ISBN-10: {0}"));
      text.Children.Add(BoundLabel("Quantity", "Quantity: {0}"));
      text.Children.Add(BoundLabel("Condition", "Condition: {0}"));
      text.Children.Add(BoundLabel("Edition", "Edition: {0}"));
      text.Children.Add(BoundLabel("CostTotal", "${0:0.00}", 16));
      return BookRow(text);
   }
}
