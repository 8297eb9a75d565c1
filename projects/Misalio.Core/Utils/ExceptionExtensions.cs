/*
 * Turns exceptions into user-facing text: any HttpRequestException becomes a fixed no-internet
 * message, which later code can recognize again by comparing the string.
 */
namespace Utils;

public static class ExceptionExtensions
{
    public const string NoInternetMessage = "No internet connection";

    public static string? ExtractMessage(this Exception ex) =>
        ex.IsNoInternetConnection() ? NoInternetMessage : ex.Message;

    public static bool IsNoInternetConnection(this Exception ex) => ex is HttpRequestException;

    public static bool IsNoInternetConnection(this string? message) => message == NoInternetMessage;
}
