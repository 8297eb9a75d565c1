/*
 * Apple sign-in with an availability check, plus the credential states an Apple ID can be in.
 */
using System.Threading.Tasks;

namespace Services
{
    public enum AppleSignInCredentialState
    {
        Revoked,
        Authorized,
        NotFound,
        Transferred,
    }

    public interface IAppleSignInService
    {
        bool IsAvailable { get; }
        Task<AppleAccount> SignInAsync();
    }
}
