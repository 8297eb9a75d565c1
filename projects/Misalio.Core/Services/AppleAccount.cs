/*
 * Immutable record of the values returned by an Apple sign-in, set once through the constructor
 * and exposed through read-only properties.
 */
namespace Services
{
    public class AppleAccount
    {
        public string UserId { get; }
        public string Token { get; }
        public string Email { get; }
        public string FamilyName { get; }
        public string GivenName { get; }
        public string RealUserStatus { get; }

        public AppleAccount(string userId, string token, string email, string familyName, string givenName, string realUserStatus)
        {
            UserId = userId;
            Token = token;
            Email = email;
            FamilyName = familyName;
            GivenName = givenName;
            RealUserStatus = realUserStatus;
        }

        /// <summary>
        /// The text includes the Token value in full, so logging an account also logs its token.
        /// </summary>
        public override string ToString()
        {
            return $"AppleAccount({UserId}, {Token}, {Email}, {FamilyName}, {GivenName}, {RealUserStatus})";
        }
    }
}
