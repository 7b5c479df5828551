using System;

using Redemption;

using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Represents Redemption Restriction
    /// </summary>
    /// <typeparam name="T">Type of Restriction</typeparam>
    public abstract class RedemptionRestriction<T> : RedemptionObject<T>, IRedemptionRestriction<T>
        where T : _IRestriction
    {
        #region Redemption Methods

        /// <summary>
        /// Appends new Restriction to specified Redemption Restriction that is collection of restrictions
        /// </summary>
        /// <param name="restrictionCollection">Redemption Restriction that is collection of restrictions</param>
        /// <param name="restrictionKind">Kind of Restriction</param>
        protected void InitRestrictionAdd(_IRestrictionCollection restrictionCollection, RestrictionKind restrictionKind)
        {
            // Adds a new restriction of the given kind to a collection restriction and wraps it.
            RaiseObjectDisposedExceptionIfNecessary();
            try
            {
                // Casting through object lets the COM return value become the generic T; a kind
                // that doesn't match T fails here and is wrapped.
                _rdoObject = (T)(object)restrictionCollection.Add(restrictionKind);
                Tracer.TraceMessage(restrictionKind.ToString() + " Restriction was instantiated", EntryType.Debug);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // The wrapper disposes itself, because the caller gets no instance when
                // construction fails.
                Dispose();
                throw;
            }
            catch (Exception ex)
            {
                Dispose();
                throw CreateSameTypeWrapperException("Can't instantiate " + restrictionKind.ToString() + " Restriction", ex);
            }
        }

        #endregion
    }
}
