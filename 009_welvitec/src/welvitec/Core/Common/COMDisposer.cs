/*
 * Releases the runtime wrapper of a COM object, passing over null and managed objects; the second
 * method then forces a garbage collection and waits for pending finalizers before returning.
 */
using System;
using System.Runtime.InteropServices;

namespace welvitec.Core.Common
{
    /// <summary>
    /// Releases COM objects; managed objects are left alone.
    /// </summary>
    public static class COMDisposer
    {
        public static void ReleaseCOMObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
                Marshal.ReleaseComObject(obj);
        }

        public static void ReleaseCOMObjectWithGarbageCollection(object obj)
        {
            ReleaseCOMObject(obj);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
