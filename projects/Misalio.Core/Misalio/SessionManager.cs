/*
 * Keeps the current session in memory and as JSON in storage under one key, read once when the
 * manager is built. Refreshing a session asks the server for the user's profile and saves the
 * result; logging out clears both copies. Web links are built for whichever session is current.
 */
using Misalio.Model;
using Services;

namespace Misalio;

public class SessionManager
{
   private const string Key = "SessionManager.Session";

   private readonly IStorage _storage;

   public Session? CurrentSession { get; private set; }

   public SessionManager(IStorage storage)
   {
      _storage = storage;
      var json = storage.LoadString(Key);
      // Stored JSON that cannot be decoded gives no session instead of an exception.
      CurrentSession = json == null ? null : AKJson.DecodeOrNull<Session>(json);
   }

   /// <summary>
   /// No session gives null; a network failure returns the cached session unchanged; any other
   /// error, such as a rejected token, is logged and gives null while CurrentSession and storage
   /// stay as they were.
   /// </summary>
   public async Task<Session?> GetValidSessionAsync()
   {
      var session = CurrentSession;
      if(session == null)
      {
         return null;
      }

      try
      {
         return await UpdateSessionAsync(session);
      }
      catch(HttpRequestException)
      {
         return session;
      }
      catch(Exception ex)
      {
         CalroVioLoggerBuilder.Shared.Error(ex);
         return null;
      }
   }

   /// <summary>
   /// Keeps the id and token and replaces the profile with the server's data; if ValidateUser
   /// throws, neither memory nor storage changes.
   /// </summary>
   public async Task<Session> UpdateSessionAsync(Session session)
   {
      var payload = await MisalioApi.ValidateUser(session);
      CurrentSession = new Session(session.UserId, session.Token, payload.data);
      _storage.SaveString(Key, AKJson.Encode(CurrentSession));
      return CurrentSession;
   }

   /// <summary>
   /// Starts from a session with no profile, which the validation call then fills in.
   /// </summary>
   public Task<Session> UpdateSessionAsync(string userId, string token) =>
      UpdateSessionAsync(new Session(userId, token, null));

   public void LogOut()
   {
      CurrentSession = null;
      _storage.SaveString(Key, null);
   }

   public string AuthorizeWebUrl(string path) => MisalioApi.AuthorizeWebUrl(CurrentSession, path);
}
