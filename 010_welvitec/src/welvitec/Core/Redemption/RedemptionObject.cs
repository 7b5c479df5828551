/*
 * Generic base that holds one Redemption COM object in _rdoObject for its subclasses and releases
 * it on disposal. Dispose(true) first calls DisposeContent so a subclass can dispose its child
 * wrappers, then releases the COM object through COMDisposer unless IsCustomDispose is set, and
 * clears the field before passing on to the counting base.
 */
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    public abstract class RedemptionObject<T> : RedemptionObjectBase, IRedemptionObject<T>, IRedemptionObjectCustomDispose
    {
        protected T _rdoObject = default(T);
        bool _isCustomDispose = false;
        bool _isCallGCOnDispose = false;

        
        #region IRedemptionObjectCustomDispose Members

        /// <summary>
        /// When true, Dispose leaves the COM object unreleased for whoever else holds it, though
        /// this wrapper still drops its reference.
        /// </summary>
        public bool IsCustomDispose
        {
            get
            {
                return _isCustomDispose;
            }
            set
            {
                Tracer.TraceMessage("IsCustomDispose = " + value);
                _isCustomDispose = value;
            }
        }

        public virtual void DisposeContent(bool disposing)
        {
        }

        public void DoNothing()
        {
        }

        #endregion


        /// <summary>
        /// Chooses the COMDisposer call that also runs garbage collection; only subclasses can set
        /// it.
        /// </summary>
        public bool IsCallGCOnDispose
        {
            get
            {
                return _isCallGCOnDispose;
            }
            protected set
            {
                _isCallGCOnDispose = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeContent(true);

                if (!IsCustomDispose)
                {
                    if (IsCallGCOnDispose)
                    {
                        COMDisposer.ReleaseCOMObjectWithGarbageCollection(_rdoObject);
                    }
                    else
                    {
                        COMDisposer.ReleaseCOMObject(_rdoObject);
                    }
                }
                _rdoObject = default(T);
            }

            base.Dispose(disposing);
        }
    }
}
