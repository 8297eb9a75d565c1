/*
 * Result of login and OAuth calls: the user id and the bearer token that Session keeps.
 */
namespace Misalio;

public class LoginResponse
{
   public class Result
   {
      public string userId;
      public string token;
   }
}
