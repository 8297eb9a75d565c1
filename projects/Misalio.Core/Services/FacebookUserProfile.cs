/*
 * Immutable holder for the user id, app id, access token, email and names gathered by a Facebook
 * login.
 */
namespace Services
{
    public class FacebookUserProfile
    {
        public readonly string UserId;
        public readonly string AppId;
        public readonly string Token;
        public readonly string Email;
        public readonly string GivenName;
        public readonly string FamilyName;

        public FacebookUserProfile(string userId, string appId, string token, string email, string givenName, string familyName)
        {
            UserId = userId;
            AppId = appId;
            Token = token;
            Email = email;
            GivenName = givenName;
            FamilyName = familyName;
        }

        /// <summary>
        /// Formats every field under the runtime type name, with the token last and in full.
        /// </summary>
        public override string ToString()
        {
            return $"{GetType().Name}(UserId:{UserId}, AppId:{AppId}, Email:{Email}, GivenName:{GivenName}, FamilyName:{FamilyName}, Token:{Token})";
        }
    }
}
