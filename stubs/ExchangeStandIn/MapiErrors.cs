// Host stand-in for Exchange (see README, "Replacements and stand-ins"): MAPI error codes.
using System.Runtime.InteropServices;

namespace ExchangeStandIn
{
    /// <summary>
    /// The failures of the stand-in, as COMExceptions with the MAPI codes the callers see from a real server.
    /// </summary>
    public static class MapiErrors
    {
        public const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
        public const int MAPI_E_LOGON_FAILED = unchecked((int)0x80040111);
        public const int MAPI_E_COLLISION = unchecked((int)0x80040604);
        public const int MAPI_E_NOT_LOGGED_ON = unchecked((int)0x80040605);
        public const int E_INVALIDARG = unchecked((int)0x80070057);

        public static COMException NotFound(string what)
        {
            return new COMException(what + " was not found", MAPI_E_NOT_FOUND);
        }

        public static COMException LogonFailed(string why)
        {
            return new COMException("Logon failed: " + why, MAPI_E_LOGON_FAILED);
        }

        public static COMException Collision(string name)
        {
            return new COMException("[" + name + "] already exists", MAPI_E_COLLISION);
        }

        public static COMException NotLoggedOn()
        {
            return new COMException("The session is not logged on", MAPI_E_NOT_LOGGED_ON);
        }

        public static COMException InvalidArgument(string what)
        {
            return new COMException("Invalid argument: " + what, E_INVALIDARG);
        }
    }
}
