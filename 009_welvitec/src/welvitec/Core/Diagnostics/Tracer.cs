using System;
using System.Diagnostics;
using System.Threading;
using welvitec.Core.Common;

namespace welvitec.Core.Diagnostics
{
    /// <summary>
    /// Writes one line per call through System.Diagnostics.Trace, so the host's listeners decide
    /// where it goes. It is thread-safe and never throws.
    /// </summary>
    public static class Tracer
    {
        private static readonly object _lock = new object();

        public static void TraceMessage(string message)
        {
            Write(message, EntryType.Information);
        }

        public static void TraceMessage(string message, EntryType type)
        {
            Write(message, type);
        }

        public static void TraceMessage(string format, params object[] args)
        {
            string message;
            try
            {
                message = string.Format(format, args);
            }
            catch (Exception)
            {
                // A malformed format is written unformatted, followed by the arguments.
                try
                {
                    message = format + " " + string.Join(", ", args ?? new object[0]);
                }
                catch (Exception)
                {
                    message = format;
                }
            }
            Write(message, EntryType.Information);
        }

        public static void TraceException(Exception e)
        {
            TraceException(e, EntryType.Error);
        }

        public static void TraceException(Exception e, EntryType type)
        {
            string text;
            try
            {
                text = e.ToFullString();
            }
            catch (Exception)
            {
                text = e == null ? "" : e.GetType().FullName;
            }
            Write(text, type);
        }

        private static void Write(string message, EntryType type)
        {
            try
            {
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}",
                    DateTime.Now, Thread.CurrentThread.ManagedThreadId, type, message);
                lock (_lock)
                {
                    Trace.WriteLine(line);
                }
            }
            catch (Exception)
            {
                // Tracing must never break the caller, not even from a finalizer.
            }
        }
    }
}
