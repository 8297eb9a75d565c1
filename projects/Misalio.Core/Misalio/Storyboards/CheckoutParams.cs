/*
 * Bundles the data a checkout flow carries: the session, the user-validation payload, Google and
 * Facebook profiles, and the name, phone and email the user enters.
 */
using Services;
using Utils;

namespace Misalio.Storyboards
{
    class CheckoutParams
    {
        public ValidateUserResponse.Result.Payload Payload { get; set; }

        public readonly GoogleHelperUserProfile GoogleProfile;

        public readonly FacebookUserProfile FacebookProfile;

        public Session Session { get; }

        /// <summary>
        /// Reads Payload.data on every access, so it follows any later Payload assignment and fails
        /// if Payload is null.
        /// </summary>
        public ValidateUserResponse.Result.Payload.PayloadData User => Payload.data;

        public string FirstNameEntry { get; set; }

        public string LastNameEntry { get; set; }

        public string PhoneEntry { get; set; }

        public string EmailEntry { get; set; }

        /// <summary>
        /// Also reads Payload.data live, so replacing Payload can change this result.
        /// </summary>
        public bool IsEmailRequired => !Payload.data.email.IsEmail();

        public CheckoutParams(Session session, ValidateUserResponse.Result.Payload payload, GoogleHelperUserProfile googleProfile, FacebookUserProfile facebookProfile)
        {
            Session = session;
            Payload = payload;
            GoogleProfile = googleProfile;
            FacebookProfile = facebookProfile;
        }
    }
}
