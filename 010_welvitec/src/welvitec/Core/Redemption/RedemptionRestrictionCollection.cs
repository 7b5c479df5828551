using System;
using System.Collections.Generic;

using Redemption;

using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    /// <summary>
    /// Represents Redemption Restriction that is collection of restrictions
    /// </summary>
    /// <typeparam name="T">Type of Restriction that is collection of restrictions</typeparam>
    public abstract class RedemptionRestrictionCollection<T> : RedemptionRestriction<T>, IRedemptionRestrictionCollection<T>
        where T : _IRestrictionCollection
    {
        #region Dispose

        /// <summary>
        /// Disposes Redemption Restrictions
        /// </summary>
        /// <param name="disposing">False if called from finalizer, true otherwise</param>
        public override void DisposeContent(bool disposing)
        {
            // Child restrictions are released only on explicit dispose, not from the finalizer.
            if (disposing)
            {
                foreach (IRedemptionRestriction<_IRestriction> restriction in _restrictions)
                    if (!restriction.IsCustomDispose)
                        restriction.Dispose();
                // Clearing the list keeps a later dispose from releasing the children again.
                _restrictions.Clear();
            }
            base.DisposeContent(disposing);
        }

        #endregion

        #region Redemption Methods

        /// <summary>
        /// Appends Redemption Restriction Content to current Redemption Restriction that is collection of restrictions
        /// </summary>
        /// <returns>Appended Restriction</returns>
        public IRedemptionRestrictionContent AddContent()
        {
            return InitRestriction<RedemptionRestrictionContent>();
        }

        /// <summary>
        /// Appends Redemption Restriction Property to current Redemption Restriction that is collection of restrictions
        ///  </summary>
        /// <returns>Appended Restriction</returns>
        public IRedemptionRestrictionProperty AddProperty()
        {
            return InitRestriction<RedemptionRestrictionProperty>();
        }

        /// <summary>
        /// Sets kind of Redemption Restriction
        /// </summary>
        /// <param name="tableFilter">Redemption Table Filter</param>
        /// <param name="restrictionKind">Kind of Restriction</param>
        protected void InitRestrictionSetKind(ITableFilter tableFilter, RestrictionKind restrictionKind)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            try
            {
                // SetKind turns the table filter's root into this kind; the cast through object
                // yields T.
                _rdoObject = (T)(object)tableFilter.SetKind(restrictionKind);
                Tracer.TraceMessage(restrictionKind.ToString() + " Restriction was instantiated", EntryType.Debug);
            }
            catch (System.Threading.ThreadAbortException)
            {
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

        #region Fields

        private List<IRedemptionRestriction<_IRestriction>> _restrictions = new List<IRedemptionRestriction<_IRestriction>>();

        #endregion

        #region Methods

        /// <summary>
        /// Builds a child restriction of the requested wrapper type and attaches it to this
        /// collection.
        /// </summary>
        private P InitRestriction<P>()
            where P : IRedemptionRestriction<_IRestriction>
        {
            RaiseObjectDisposedExceptionIfNecessary();
            IRedemptionRestriction<_IRestriction> redemptionRestriction = null;
            try
            {
                // Only the content and property kinds are supported; any other P throws, and that
                // error is wrapped as well.
                if (typeof(P) == typeof(RedemptionRestrictionContent))
                    redemptionRestriction = new RedemptionRestrictionContent(_rdoObject);
                else if (typeof(P) == typeof(RedemptionRestrictionProperty))
                    redemptionRestriction = new RedemptionRestrictionProperty(_rdoObject);
                else
                    throw new InvalidOperationException("[" + typeof(P).ToString() + "] is unknown type of Restriction");
                // A child is tracked only once its construction has succeeded, so DisposeContent
                // never sees a half-built restriction.
                _restrictions.Add(redemptionRestriction);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Constructor failures are wrapped again here with a message about the collection.
                throw CreateSameTypeWrapperException("Can't instantiate Restriction of RestrictionCollection", ex);
            }
            return (P)redemptionRestriction;
        }
        #endregion
    }
}
