/*
 * Fetches the Google user's profile.
 */
using System.Threading.Tasks;

namespace Services
{
    public interface IGoogleHelperService
    {
        Task<GoogleHelperUserProfile> GetProfile();
    }
}
