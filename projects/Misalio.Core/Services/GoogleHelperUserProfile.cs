/*
 * Mutable holder for the id, email and names of a Google account.
 */
namespace Services
{
    public class GoogleHelperUserProfile
    {
        public string GoogleId;
        public string Email;
        public string FirstName;
        public string LastName;
    }
}
