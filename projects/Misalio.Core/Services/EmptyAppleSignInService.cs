/*
 * Apple sign-in service with nothing behind it: IsAvailable stays false and SignInAsync completes
 * at once with a null account.
 */
using System.Threading.Tasks;

namespace Services
{
    public class EmptyAppleSignInService : IAppleSignInService
    {
        public bool IsAvailable { get; }
        public Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId)
        {
            throw new System.NotImplementedException();
        }

        public Task<AppleAccount> SignInAsync()
        {
            return Task.FromResult<AppleAccount>(null);
        }
    }
}
