/*
 * Registers BookInfoService as IBookInfoService and builds it with the API service and storage
 * resolved from the scope.
 */
using Misalio.Core.Services;
using Services;

namespace Misalio.Core.Module
{
    public class Bootstrapper
    {
        public void Register(AppScope scope)
        {
            scope.RegisterCtor((c) => new BookInfoService(
                c.Get<Interfaces.IMisalioApiService>(),
                c.Get<IStorage>()))
                .AsInterface<IBookInfoService>();                
        }
    }
}
