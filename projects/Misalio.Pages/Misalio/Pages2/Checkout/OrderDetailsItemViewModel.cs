/*
 * Holds the display fields of one ordered item. Text, quantity and cost are stored as given, while
 * the condition and edition enums are turned into fixed display text once, in the constructor.
 */
using Misalio.Core.Models;

namespace Misalio.Pages2.Checkout
{
    /// <summary> A view model for a single item within an order. </summary>
    internal class OrderDetailsItemViewModel
    {
        public string ImageUrl { get; }
        public string Title { get; }
        public string ISBN13 { get; }
        public string ISBN10 { get; }
        public int Quantity { get; }
        public string Condition { get; }
        public string Edition { get; }
        public double CostTotal { get; }

        public OrderDetailsItemViewModel(
            string imageUrl,
            string title,
            string isbn13,
            string isbn10,
            ConditionTypes condition,
            EditionTypes edition,
            int quantity,
            double costTotal)
        {
            ImageUrl = imageUrl;
            Title = title;
            ISBN13 = isbn13;
            ISBN10 = isbn10;
            Condition = GetDisplayText(condition);
            Edition = GetDisplayText(edition);
            Quantity = quantity;
            CostTotal = costTotal;
        }

        /// <summary>
        /// New and Good show as "Like New" and "Very Good", not their enum names. Any unlisted
        /// condition falls back to "Acceptable" rather than failing.
        /// </summary>
        private static string GetDisplayText(ConditionTypes type) => type switch
        {
            ConditionTypes.New => "Like New",
            ConditionTypes.Good => "Very Good",
            ConditionTypes.Acceptable => "Acceptable",
            _ => "Acceptable",
        };

        /// <summary>
        /// Any edition not listed here yields an empty string, so the view shows no label for it.
        /// </summary>
        private static string GetDisplayText(EditionTypes edition) => edition switch
        {
            EditionTypes.UsEdition => "U.S.",
            EditionTypes.InternationalEdition => "International",
            EditionTypes.InstructorEdition => "Instructor",
            _ => "",
        };
    }
}
