using System;
using System.Collections;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Forward-only cursor over rows returned by ExecSelectSQL; dispose it after reading.
    /// </summary>
    public interface IRedemptionSelectedRowList : IRedemptionObjectCustomDispose, IDisposable, IEnumerable
    {
        /// <summary>
        /// Call MoveFirst before reading and stop once EOF is true.
        /// </summary>
        void MoveFirst();
        void MoveNext();

        bool BOF { get; }
        bool EOF { get; }

        // because we are working in a non-static language field names are to be passed in as variants...
        object GetFieldValueOrDefault(object fieldName, object defaultValue);
    }
}
