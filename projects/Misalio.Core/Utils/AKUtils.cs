/*
 * Writes a message to the System.Diagnostics trace listeners.
 */
namespace Utils;

public static class AKUtils
{
    public static void Trace(string message) => System.Diagnostics.Trace.WriteLine(message);
}
