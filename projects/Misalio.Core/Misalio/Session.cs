/*
 * Holds a signed-in user's id and bearer token plus an optional profile from user validation; the
 * name and email getters give empty strings when no profile is loaded.
 */
namespace Misalio;

public class Session
{
   public string UserId { get; }
   public string Token { get; }
   public ValidateUserResponse.Result.Payload.PayloadData? User { get; }

   public string FirstName => User?.firstName ?? "";
   public string LastName => User?.lastName ?? "";
   public string Email => User?.email ?? "";

   public Session(string userId, string token, ValidateUserResponse.Result.Payload.PayloadData? user)
   {
      UserId = userId;
      Token = token;
      User = user;
   }
}
