/*
 * Wraps the current user of a Redemption session as an address entry. The constructor stores the
 * session's CurrentUser as the wrapped COM object, and SMTPAddress reads straight through to it.
 */
using System;
using Redemption;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    public class RedemptionAddressEntry : RedemptionObjectProperty<IRDOAddressEntry>, IRedemptionAddressEntry
    {
        #region Constructor

        internal RedemptionAddressEntry(IRDOSession rdoSession)
            : base()
        {
            InitRDOAddressEntry(rdoSession);
        }

        #endregion



        #region Properties
        public string SMTPAddress
        {
            get
            {
                RaiseObjectDisposedExceptionIfNecessary();
                return _rdoObject.SMTPAddress;
            }
        }
        #endregion


        private void InitRDOAddressEntry(IRDOSession rdoSession)
        {
            RaiseObjectDisposedExceptionIfNecessary();
            try
            {
                _rdoObject = rdoSession.CurrentUser;

                Tracer.TraceMessage("RDOSession's Current User was instantiated");
            }
            catch (System.Threading.ThreadAbortException)
            {
                base.Dispose();
                throw;
            }
            catch (Exception ex)
            {
                // If reading CurrentUser fails, the constructor is failing, so the caller never
                // gets a reference it could dispose; the wrapper disposes itself and rethrows as
                // the same exception type with a message.
                base.Dispose();
                throw CreateSameTypeWrapperException(
                    "Can't instantiate RDOSession's Current User"
                    , ex
                    );
            }
        }
    }
}
