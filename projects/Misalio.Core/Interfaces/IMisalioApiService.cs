/*
 * Creates the request objects that the book-info service sends: a price request keyed by count and
 * condition, a per-level book request, and a search request.
 */
using Misalio.Core.Interfaces.Requests;
using Misalio.Core.Models;

namespace Misalio.Core.Interfaces
{
    public interface IMisalioApiService
    {
        IGetBookInfoRequest2 CreateGetBookInfo2(string isbn, bool firstInCart, int count, ConditionTypes condition);
        IGetBookInfoRequest CreateGetBookInfo(string isbn, int level, bool firstInCart);
        IGetBookInfoRequest CreateSearch(string isbn, bool firstInCart);
        
    }
}
