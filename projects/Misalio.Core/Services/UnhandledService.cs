/*
 * Sends unhandled exceptions from the app domain and unobserved task exceptions to the error log.
 * Each Install call adds another pair of handlers, so one call is enough.
 */
using System;
using System.Threading.Tasks;

namespace Services
{
    public class UnhandledService
    {
        private static readonly Logger Log = ServicesLoggerBuilder.Get();

        public static void Install(UnhandledService service)
        {
            // An exception object that is not an Exception is logged as null, leaving an empty
            // message after the tag.
            AppDomain.CurrentDomain.UnhandledException += (_, e) => service.OnUnhandled(e.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (_, e) => service.OnUnhandled(e.Exception);
        }

        protected void OnUnhandled(Exception ex) => Log.Error(ex);
    }
}
