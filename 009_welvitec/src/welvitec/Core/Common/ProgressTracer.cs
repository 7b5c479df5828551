using welvitec.Core.Diagnostics;

namespace welvitec.Core.Common
{
    /// <summary>
    /// Counts the steps of a long operation and traces each tenth of it, and the last step, as Debug.
    /// </summary>
    public class ProgressTracer
    {
        private readonly int _total;
        private readonly string _name;
        private int _current;

        public ProgressTracer(int total, string name)
        {
            _total = total;
            _name = name;
        }

        public void Next()
        {
            _current++;
            if (_total <= 0)
                return;
            if (_current == _total || (_current * 10 / _total) > ((_current - 1) * 10 / _total))
                Tracer.TraceMessage(string.Format("{0}: {1} of {2}", _name, _current, _total), EntryType.Debug);
        }
    }
}
