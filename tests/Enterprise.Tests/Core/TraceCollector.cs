/*
 * A trace listener that adds itself to Trace.Listeners when constructed and removes itself on
 * Dispose, keeping every written message for lookup by substring.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Enterprise.Tests.Core
{
    /// <summary>
    /// Collects the lines written through System.Diagnostics.Trace while it is open.
    /// </summary>
    public sealed class TraceCollector : TraceListener
    {
        private readonly List<string> _lines = new List<string>();

        public TraceCollector()
        {
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// Locked because writes can come from other threads, such as the finalizer thread.
        /// </summary>
        public override void Write(string message) { lock (_lines) _lines.Add(message); }

        public override void WriteLine(string message) { Write(message); }

        public string[] Containing(string text)
        {
            lock (_lines) return _lines.Where(l => l.Contains(text)).ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }
}
