/*
 * Holds the display data for one book. It parses both ISBN strings once and preformats the price
 * to two decimals, so a price of 12.5 becomes "$12.50" and "You earn $12.50".
 */
namespace CalroVio.NewPages;

public class BookViewModel {
	public string ImageUrl { get; }
	public string Title { get; }
	public ISBN ISBN13 { get; }
	public ISBN ISBN10 { get; }
	public string Price { get; }
	public string YouEarnText { get; }

	public BookViewModel(string imageUrl, string title, string isbn13, string isbn10, double price) {
		ImageUrl = imageUrl;
		Title = title;
		ISBN13 = ISBN.Parse(isbn13);
		ISBN10 = ISBN.Parse(isbn10);
		Price = $"${price:0.00}";
		YouEarnText = $"You earn ${price:0.00}";
	}
}
