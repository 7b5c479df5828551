/*
 * Counts live Redemption wrappers across all subclasses: the constructor increments a static
 * counter under a lock, and Dispose(true) decrements it. When Dispose runs with false, the counter
 * is left alone and a trace names the undisposed type with the current count.
 */
using System;
using welvitec.Core.Common;
using welvitec.Core.Diagnostics;

namespace welvitec.Core.Redemption
{
    public abstract class RedemptionObjectBase : Disposable
    {
        static int _countObjects = 0;
        static object _lockCountObjects = new object();

        protected RedemptionObjectBase()
            : base()
        {
            IncCountObjects();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DecCountObjects();
            }
            else
            {
                Tracer.TraceMessage(
                        "Redemtion object was not disposed (left objects " + _countObjects + ") "
                            + this.GetType().FullName
                        , EntryType.FunctionCallParameters
                    );
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds an exception of the inner exception's runtime type through its (string,
        /// Exception) constructor; Activator throws if that type has no such public constructor.
        /// </summary>
        protected Exception CreateSameTypeWrapperException(string message, Exception innerException)
        {
            return Activator.CreateInstance(innerException.GetType(), new object[] { message, innerException }) as Exception;
        }

        private int IncCountObjects()
        {
            lock (_lockCountObjects)
            {
                return ++_countObjects;
            }
        }

        private int DecCountObjects()
        {
            lock (_lockCountObjects)
            {
                return --_countObjects;
            }
        }
    }
}
