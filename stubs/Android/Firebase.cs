// Stand-in for the Firebase.Messaging binding: no token and no message unless a test delivers one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Tasks;

namespace Firebase.Messaging;

public class FirebaseMessaging : Java.Lang.Object
{
    private FirebaseMessaging() { }

    public static FirebaseMessaging Instance { get; } = new();

    // Stand-in: the token GetToken answers with (null until a test delivers one).
    public static string? Token { get; internal set; }

    public Task GetToken() => new CompletedTask(Token == null ? null : new Java.Lang.String(Token));
}

public abstract class FirebaseMessagingService : Android.App.Service
{
    private static readonly Dictionary<Type, FirebaseMessagingService> s_services = new();

    public virtual void OnMessageReceived(RemoteMessage message) { }
    public virtual void OnNewToken(string token) { }

    // Stand-in: a push message arrives. As on Android, the app's FirebaseMessagingService subclasses (found in the
    // loaded assemblies; each created once with its parameterless constructor, then OnCreate) receive it.
    // Returns how many services received it.
    public static int DeliverMessage(RemoteMessage message) => ForEachService(s => s.OnMessageReceived(message));

    // Stand-in: Firebase issues a new token: GetToken answers it from now on, and the services get OnNewToken.
    public static int DeliverNewToken(string token)
    {
        FirebaseMessaging.Token = token;
        return ForEachService(s => s.OnNewToken(token));
    }

    private static int ForEachService(Action<FirebaseMessagingService> action)
    {
        var me = typeof(FirebaseMessagingService).Assembly.GetName().Name;
        var types = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == me))
            .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); } })
            .Where(t => t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
        var services = new List<FirebaseMessagingService>();
        foreach (var type in types)
        {
            lock (s_services)
            {
                if (!s_services.TryGetValue(type, out var service))
                {
                    s_services[type] = service = (FirebaseMessagingService)Activator.CreateInstance(type)!;
                    service.OnCreate();
                }
                services.Add(service);
            }
        }
        services.ForEach(action);
        return services.Count;
    }
}

public sealed class RemoteMessage : Java.Lang.Object
{
    private readonly Notification? _notification;

    private RemoteMessage(string to, string? messageId, IDictionary<string, string> data, Notification? notification)
        => (To, MessageId, Data, _notification) = (to, messageId, data, notification);

    public string? To { get; }
    public string? MessageId { get; }
    public IDictionary<string, string> Data { get; }
    public Notification? GetNotification() => _notification;

    public sealed class Notification : Java.Lang.Object
    {
        internal Notification(string? title, string? body) => (Title, Body) = (title, body);
        public string? Title { get; }
        public string? Body { get; }
    }

    public sealed class Builder(string to) : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _data = new();
        private string? _messageId;
        private Notification? _notification;

        public Builder AddData(string key, string value) { _data[key] = value; return this; }
        public Builder SetMessageId(string messageId) { _messageId = messageId; return this; }

        // Stand-in: gives the message a notification part.
        public Builder SetNotification(string? title, string? body) { _notification = new Notification(title, body); return this; }

        public RemoteMessage Build() => new(to, _messageId, new Dictionary<string, string>(_data), _notification);
    }
}
