/*
 * Facebook login returning a user profile, and logout.
 */
using System.Threading.Tasks;

namespace Services
{
    public interface IFacebookSdkService
    {
        Task<FacebookUserProfile> Login();
        Task Logout();
    }
}
