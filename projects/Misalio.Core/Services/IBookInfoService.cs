/*
 * Service surface: background and on-demand refresh, search and description lookup, splitting a
 * quantity across levels, price queries returning (price, count, error), and the last persisted
 * price.
 */
using Misalio.Core.Models;
using Services;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Misalio.Core.Services
{
    public interface IBookInfoService
    {
        void Start(CancellationToken token);
        Task RefreshPricesAsync();
        Task<BookDescription> SearchAsync(string isbn, bool firstInCart);
        Task<(double, int, string)> GetPriceAsync(string isbn, int quantity, ConditionTypes condition, EditionTypes edition, bool firstInCart);
        Task<BookDescription> GetBookDescriptionAsync(string isbn, bool firstInCart);
        Task<IReadOnlyList<int>> SplitByLevelsAsync(string isbn, int quantity, bool firstInCart);
        double GetPriceSaved(string isbn);
    }
}
