/*
 * Wraps the server's HTTP endpoints as static calls over one shared HttpClient, with the base URL
 * read from MISALIO_API_URL on every call. Each public method builds a path, with query values
 * escaped by E, and an optional body, then hands them to Send. Send adds a Bearer header when a
 * session is given, encodes the body with AKJson, decodes the reply as an envelope of result and
 * error, and throws when the status fails or the reply cannot be decoded. CheckInternet and
 * MinTotalSafeAsync turn failures into a fallback value; the other methods let them reach the
 * caller.
 */
using System.Net.Http.Headers;
using System.Text;
using Misalio.Core.Models;
using Misalio.Model;

namespace Misalio;

public static class MisalioApi
{
   private static readonly HttpClient Client = new HttpClient();
   private static double _minTotal;

   private static string BaseUrl => (Environment.GetEnvironmentVariable("MISALIO_API_URL") ?? "https://store.example").TrimEnd('/');

   /// <summary>
   /// Authority includes the port when it is not the scheme's default, so a local base on port 5000
   /// gives "localhost:5000".
   /// </summary>
   public static string Host => new Uri(BaseUrl).Authority;

   /// <summary>
   /// Interpolated bools become "True" or "False"; the ISBN is escaped, the level is sent as a
   /// plain number.
   /// </summary>
   public static Task<BookInfoResponse.Result> GetBookInfo(string isbn, int level, bool noTrack, bool firstInCart) =>
      Send<BookInfoResponse.Result>(HttpMethod.Get, $"/api/book/info?isbn={E(isbn)}&level={level}&no_track={noTrack}&first_in_cart={firstInCart}", null, null);

   /// <summary>
   /// The condition enum is sent by its name through ToString.
   /// </summary>
   public static Task<FullPriceSellResponse.Result> GetFullPriceSell(string isbn, int count, ConditionTypes condition, bool firstInCart) =>
      Send<FullPriceSellResponse.Result>(HttpMethod.Get, $"/api/book/price?isbn={E(isbn)}&count={count}&condition={condition}&first_in_cart={firstInCart}", null, null);

   /// <summary>
   /// Only a network failure (HttpRequestException) becomes false; an error status makes Send throw
   /// a plain Exception, which is not caught here. True only when the server's result is true.
   /// </summary>
   public static async Task<bool> CheckInternet()
   {
      try
      {
         return await Send<bool>(HttpMethod.Get, "/api/ping", null, null);
      }
      catch(HttpRequestException)
      {
         return false;
      }
   }

   /// <summary>
   /// On any failure the error is logged and the last fetched value is returned, which is 0 until
   /// the first call succeeds.
   /// </summary>
   public static async Task<double> MinTotalSafeAsync()
   {
      try
      {
         _minTotal = await Send<double>(HttpMethod.Get, "/api/order/min-total", null, null);
      }
      catch(Exception ex)
      {
         CalroVioLoggerBuilder.Shared.Error(ex);
      }

      return _minTotal;
   }

   /// <summary>
   /// The reply's result is read as object and dropped; only success or a thrown error matters.
   /// </summary>
   public static Task Register(string email, string password, string? marketRef) =>
      Send<object>(HttpMethod.Post, "/api/user/register", null, new { email, password, market_ref = marketRef });

   public static Task<LoginResponse.Result> Login(string email, string password) =>
      Send<LoginResponse.Result>(HttpMethod.Post, "/api/user/login", null, new { email, password });

   /// <summary>
   /// A null marketRef becomes an empty query value through E; the returned Session has no profile
   /// yet.
   /// </summary>
   public static async Task<Session> AuthorizeOAuth(AuthorizeOAuthRequest request, string? marketRef)
   {
      var result = await Send<LoginResponse.Result>(HttpMethod.Post, $"/api/user/oauth?market_ref={E(marketRef)}", null, request);
      return new Session(result.userId, result.token, null);
   }

   /// <summary>
   /// The session's token goes in the Bearer header; only the payload part of the result is
   /// returned.
   /// </summary>
   public static async Task<ValidateUserResponse.Result.Payload> ValidateUser(Session session) =>
      (await Send<ValidateUserResponse.Result>(HttpMethod.Get, "/api/user/validate", session, null)).payload;

   public static Task UserUpdate(Session session, string email, string firstName, string lastName, string address1, string address2, string city, string state, string zip, string phone) =>
      Send<object>(HttpMethod.Post, "/api/user/update", session, new { email, firstName, lastName, address1, address2, city, state, zip, phone });

   public static Task AddPushId(Session session, string token, PushIdType type) =>
      Send<object>(HttpMethod.Post, "/api/user/push-id", session, new { token, type = (int)type });

   public static Task DeleteAccount(Session session) =>
      Send<object>(HttpMethod.Post, "/api/user/delete", session, null);

   public static Task<BonusCodeResponse.Result> ApplyBonusCode(Session session, string code) =>
      Send<BonusCodeResponse.Result>(HttpMethod.Post, "/api/bonus/apply", session, new { code });

   /// <summary>
   /// Each cart item's condition and edition go by enum name; payment is "paypal" when the flag is
   /// set, otherwise "check".
   /// </summary>
   public static Task<SellResponse.Result> Sell(Session session, IEnumerable<CartItem2> items, bool paypal, string? bonusCode) =>
      Send<SellResponse.Result>(HttpMethod.Post, "/api/order/sell", session, new
      {
         items = items.Select(it => new { isbn13 = it.ISBN13, quantity = it.Quantity, condition = it.Condition.ToString(), edition = it.Edition.ToString() }),
         payment = paypal ? "paypal" : "check",
         bonus_code = bonusCode
      });

   /// <summary>
   /// Without a session the path is appended to the base URL as it is, so it should begin with '/'.
   /// With one, the link goes through the token login endpoint carrying the user id, token and
   /// destination, each escaped.
   /// </summary>
   public static string AuthorizeWebUrl(Session? session, string url) =>
      session == null
         ? BaseUrl + url
         : $"{BaseUrl}/api/user/token/login?user={E(session.UserId)}&token={E(session.Token)}&_destination={E(url)}";

   /// <summary>
   /// Null becomes an empty string before escaping, so a missing value still yields a valid query.
   /// </summary>
   private static string E(string? value) => Uri.EscapeDataString(value ?? "");

   /// <summary>
   /// A reply whose envelope has no result returns default(T): false for bool, 0 for double, null
   /// for classes.
   /// </summary>
   private static async Task<T> Send<T>(HttpMethod method, string path, Session? session, object? body)
   {
      using var request = new HttpRequestMessage(method, BaseUrl + path);
      if(session != null)
      {
         request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.Token);
      }
      if(body != null)
      {
         request.Content = new StringContent(AKJson.Encode(body), Encoding.UTF8, "application/json");
      }

      using var response = await Client.SendAsync(request);
      // The body is decoded before the status is checked so a failed reply's error.message can be
      // the thrown text; with no message the text is like "Server error 500", and a successful
      // status with an unreadable body gives "Server error 200".
      var answer = AKJson.DecodeOrNull<Answer<T>>(await response.Content.ReadAsStringAsync());
      if(!response.IsSuccessStatusCode || answer == null)
      {
         throw new Exception(answer?.error?.message ?? $"Server error {(int)response.StatusCode}");
      }

      return answer.result;
   }

   /// <summary>
   /// The server's envelope; fields work because AKJson includes fields.
   /// </summary>
   private class Answer<T>
   {
      public T result;
      public AnswerError error;
   }

   private class AnswerError
   {
      public string message;
   }
}
