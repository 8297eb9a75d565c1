/*
 * Mirrors the result of the user-validation call: a payload with an incomplete flag, the profile
 * data and meta holding a PayPal identity URL. Session keeps the data part as its profile, and
 * SessionManager stores it with the session.
 */
namespace Misalio;

public class ValidateUserResponse
{
   public class Result
   {
      public Payload payload;

      public class Payload
      {
         public bool incomplete;
         public PayloadData data;
         public PayloadMeta meta;

         public class PayloadData
         {
            public string email;
            public string firstName;
            public string lastName;
            public string phone;
            public string address1;
            public string address2;
            public string city;
            public string state;
            public string zip;
            public bool paypalEmailConfirmed;
            public string paypalEmail;
         }

         public class PayloadMeta
         {
            public string paypalIdentityUrl;
         }
      }
   }
}
