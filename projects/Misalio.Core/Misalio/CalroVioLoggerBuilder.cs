/*
 * Hands out loggers named after the class that asks for them, and falls back to one shared logger.
 */
using Services;

namespace Misalio;

public class CalroVioLoggerBuilder
{
    internal static readonly Logger Shared = LoggerFactory<CalroVioLoggerBuilder>.GetLogger<CalroVioLoggerBuilder>();
    internal static Logger Get()
    {
        try
        {
            // Frame 1 is the method that called Get. Any failure on the way, including a null
            // frame, method or type, returns Shared instead.
            var frame = new System.Diagnostics.StackTrace().GetFrame(1);
            var method = frame!.GetMethod();
            var caller = method!.ReflectedType;
            return LoggerFactory<CalroVioLoggerBuilder>.GetLogger(caller!);
        }
        catch
        {
            return Shared;
        }
    }

    public static void Init(params LogTarget[] targets) =>
        LoggerFactory<CalroVioLoggerBuilder>.Init(targets);

}
