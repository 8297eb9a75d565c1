/*
 * Carries a social sign-in's identity, provider tokens and name parts; MisalioApi.AuthorizeOAuth
 * sends it as the JSON body.
 */
namespace Misalio;

public class AuthorizeOAuthRequest
{
   public string socialId;
   public string email;
   public string provider;
   public string apple_token;
   public string facebook_token;
   public string family_name;
   public string given_name;
}
