/*
 * Two request contracts. The first covers one level of a book lookup, with its quantity limit,
 * description and prices by condition and edition. The second is a single price query tied to a
 * condition and a requested count. BookInfoService starts each request with SendAsync and awaits
 * WaitAsync before it reads results, and it compares ResponseTime against a cutoff to expire
 * cached requests.
 */
using System;
using System.Threading.Tasks;
using Misalio.Core.Models;
using Misalio.Core.Services;

namespace Misalio.Core.Interfaces.Requests
{
    public interface IGetBookInfoRequest
    {
        DateTime ResponseTime { get; }
        string ErrorOrNull { get; }
        string ISBN { get; }
        int Level { get; }
        bool FirstInCart { get; }


        Task SendAsync();
        Task WaitAsync();

        int MaxCount { get; }
        bool HasNextLevel { get; }
        BookDescription BookDescription { get; }
        double GetPrice(ConditionTypes condition, EditionTypes edition);
    }

    public interface IGetBookInfoRequest2
    {
        DateTime ResponseTime { get; }
        string ErrorOrNull { get; }

        bool IsCompleted { get; }

        string ISBN { get; }
        bool FirstInCart { get; }
        ConditionTypes Condition { get; }
        int RequestCount { get; }
        int ResponseCount { get; }

        double GetPrice(EditionTypes edition);

        Task SendAsync();
        Task WaitAsync();
    }

}
