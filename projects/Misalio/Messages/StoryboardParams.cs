/*
 * Holds the values that storyboard transitions pass to the thank-you page and to a home page
 * opened from a promo notification. Each field is readonly and set once by its constructor, which
 * accepts any value, null included.
 */
namespace Misalio.Messages
{
    /// <summary>The order just sold, for the thank-you page.</summary>
    class ThankYouParams
    {
        public readonly Session Session;
        public readonly double Total;
        public readonly string OrderId;

        public ThankYouParams(Session session, double total, string orderId)
        {
            Session = session;
            Total = total;
            OrderId = orderId;
        }
    }

    /// <summary>What a promo notification says.</summary>
    class NotificationParams
    {
        public readonly string Title;
        public readonly string Body;

        public NotificationParams(string title, string body)
        {
            Title = title;
            Body = body;
        }
    }
}
