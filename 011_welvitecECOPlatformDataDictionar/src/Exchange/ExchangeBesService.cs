/*
 * Represents one service as four text parts: a service name, a machine name, an SRPid and a
 * version. A value is built either by splitting one separator-joined string or from the four parts
 * directly, and in both cases an empty part is only traced as an error, never rejected. ToString
 * joins the parts back with the same separator. Equality and hashing both compare that joined
 * string. Conversions turn the value into a storage object or build it from a contract object.
 */
using System;
using System.Text;
using welvitec.Core.Diagnostics;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using welvitec.ECOPlatform.DataDictionary.StorageData;

namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    internal struct ExchangeBesService
    {
        #region Fields

        private string _serviceName;
        private string _machineName;
        private string _srPid;
        private string _version;

        #endregion

        #region Constructors

        /// <summary>
        /// The string is cut at every BlackberryServiceSeparator, and the pieces are mapped in
        /// order to name, machine, SRPid and version. A null serverInfo throws at Split.
        /// </summary>
        internal ExchangeBesService(string serverInfo)
        {
            // Extract all information from supplied serverInfo
            string[] data = serverInfo.Split(DataDictionaryContainer.eData.BlackberryServiceSeparator);

            // Missing pieces become empty strings, and any pieces after the fourth are dropped.
            // For example, a three-piece input leaves Version empty and triggers the trace below.
            _serviceName = data.Length > 0 ? data[0] : string.Empty;
            _machineName = data.Length > 1 ? data[1] : string.Empty;
            _srPid = data.Length > 2 ? data[2] : string.Empty;
            _version = data.Length > 3 ? data[3] : string.Empty;

            // The constructor does not throw here. It logs one message containing the whole input
            // and keeps whatever parts it got.
            if (string.IsNullOrEmpty(ServiceName) || string.IsNullOrEmpty(MachineName) ||
                string.IsNullOrEmpty(SRPid) || string.IsNullOrEmpty(Version))
            {
                Tracer.TraceMessage(
                    "Invalid supplied ServerInfo: " + serverInfo,
                    EntryType.Error);
            }
        }

        internal ExchangeBesService(string serviceName, string machineName, string srPid, string version)
        {
            _serviceName = serviceName;
            _machineName = machineName;
            _srPid = srPid;
            _version = version;
            // Unlike the splitting constructor, each empty or null part is traced in its own
            // message, so up to four errors can be logged.
            if (string.IsNullOrEmpty(ServiceName))
            {
                Tracer.TraceMessage(
                    "Invalid supplied ServiceName: " + ServiceName,
                    EntryType.Error);
            }
            if (string.IsNullOrEmpty(MachineName))
            {
                Tracer.TraceMessage(
                    "Invalid supplied MachineName: " + MachineName,
                    EntryType.Error);
            }
            if (string.IsNullOrEmpty(SRPid))
            {
                Tracer.TraceMessage(
                    "Invalid supplied SRPid: " + SRPid,
                    EntryType.Error);
            }
            if (string.IsNullOrEmpty(Version))
            {
                Tracer.TraceMessage(
                    "Invalid supplied Version: " + Version,
                    EntryType.Error);
            }
        }

        #endregion

        #region Properties

        internal string ServiceName
        {
            get { return _serviceName; }
        }

        internal string MachineName
        {
            get { return _machineName; }
        }

        internal string SRPid
        {
            get { return _srPid; }
        }

        internal string Version
        {
            get { return _version; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The hash is taken from the same joined string that Equals compares, so values that are
        /// equal always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Null and any object that is not an ExchangeBesService compare unequal.
            if (obj == null || !(obj is ExchangeBesService))
            {
                return false;
            }
            ExchangeBesService service = (ExchangeBesService)obj;
            return ToString() == service.ToString();
        }

        /// <summary>
        /// Produces the same separator-joined form that the splitting constructor reads. Null parts
        /// append nothing, so a default instance prints the same as one with four empty strings.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(ServiceName);
            result.Append(DataDictionaryContainer.eData.BlackberryServiceSeparator);
            result.Append(MachineName);
            result.Append(DataDictionaryContainer.eData.BlackberryServiceSeparator);
            result.Append(SRPid);
            result.Append(DataDictionaryContainer.eData.BlackberryServiceSeparator);
            result.Append(Version);
            return result.ToString();
        }

        #endregion

        #region Operators

        /// <summary>
        /// Compares by value through Equals, which boxes objB and compares the joined strings.
        /// </summary>
        public static bool operator ==(ExchangeBesService objA, ExchangeBesService objB)
        {
            return objA.Equals(objB);
        }

        public static bool operator !=(ExchangeBesService objA, ExchangeBesService objB)
        {
            return !(objA == objB);
        }

        #endregion

        #region Internals

        internal StorageBlackberryServerService ToStorageService()
        {
            // Only the four parts are carried over; the fifth argument is passed as null.
            return new StorageBlackberryServerService(ServiceName, MachineName, SRPid, Version, null);
        }

        internal static ExchangeBesService FromContract(BlackberryServerService service)
        {
            if (service == null)
            {
                // A null contract is rejected here. Empty fields in a non-null contract reach the
                // four-part constructor and are only traced.
                throw new ArgumentNullException("Service");
            }
            return new ExchangeBesService(service.ServiceName, service.MachineName, service.SRPid, service.Version);
        }

        #endregion
    }
}
