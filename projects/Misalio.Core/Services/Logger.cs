/*
 * Writes tagged log lines to a global array of targets, which starts with one console target and
 * is replaced as a whole by LoggerFactory.Init. A Logger holds only its tag; each message becomes
 * the level letter, the tag and the message, such as "E SessionManager: ...", and goes to every
 * target in order. ServicesLoggerBuilder.Get names the logger after the class whose code called
 * it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Services
{
    public class Logger
    {
        private readonly string _tag;

        internal Logger(string tag)
        {
            _tag = tag;
        }

        public void Debug(string message) => Write("D", message);
        public void Info(object message) => Write("I", message);
        public void Warn(object message) => Write("W", message);
        /// <summary>
        /// Messages are formatted by interpolation, so an exception is written with its ToString,
        /// stack trace included.
        /// </summary>
        public void Error(object message) => Write("E", message);

        private void Write(string level, object message)
        {
            foreach (var target in LogTarget.All)
            {
                target.Write($"{level} {_tag}: {message}");
            }
        }
    }

    public class LogTarget
    {
        /// <summary>
        /// Init replaces this array; Init with no targets drops every later line.
        /// </summary>
        internal static LogTarget[] All = { new LogTarget(Console.WriteLine) };

        private readonly Action<string> _write;

        public LogTarget(Action<string> write)
        {
            _write = write;
        }

        internal void Write(string line) => _write(line);
    }

    public static class LoggerFactory<T>
    {
        public static Logger GetLogger<TCaller>() => GetLogger(typeof(TCaller));
        public static Logger GetLogger(Type caller) => new Logger(caller.Name);
        public static void Init(params LogTarget[] targets) => LogTarget.All = targets;
    }

    public class ServicesLoggerBuilder
    {
        /// <summary>
        /// NoInlining keeps Get in its own stack frame so frame 1 is the caller: for the static
        /// field in UnhandledService that frame is its static constructor, giving the tag
        /// "UnhandledService".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger Get() => LoggerFactory<ServicesLoggerBuilder>.GetLogger(new StackFrame(1).GetMethod()!.ReflectedType!);
    }

    public class TorlaToLoggerBuilder : ServicesLoggerBuilder
    {
    }
}
