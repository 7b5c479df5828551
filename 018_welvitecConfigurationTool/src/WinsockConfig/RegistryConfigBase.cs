/*
 * Base for configs kept in the Windows registry, giving typed read and write helpers over the
 * static Registry methods; callers pass a full key path that starts with a root key name.
 */
using System;
using Microsoft.Win32;

namespace welvitec.ConfigurationTool.WinsockConfig
{
    internal abstract class RegistryConfigBase : ConfigBase
    {
        #region Protected methods

        /// <summary>
        /// Passes default(T) as the fallback, so a missing value name yields 0 or null. A missing
        /// key makes Registry.GetValue return null, which also leaves default(T). A stored value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        protected T GetValue<T>(string keyPath, string valueName)
        {
            if (keyPath == null)
                throw new ArgumentNullException("keyPath");
            if (valueName == null)
                throw new ArgumentNullException("valueName");

            T returnValue = default(T);
            object value = Registry.GetValue(keyPath, valueName, returnValue);

            if (value != null)
            {
                returnValue = (T)value;
            }

            return returnValue;
        }

        /// <summary>
        /// Only values whose exact runtime type is string or int are accepted, and they are written
        /// as String or DWord. Anything else, such as a long, throws InvalidOperationException
        /// before the registry is touched.
        /// </summary>
        protected void SetValue(string keyPath, string valueName, object value)
        {
            if (keyPath == null)
                throw new ArgumentNullException("keyPath");
            if (valueName == null)
                throw new ArgumentNullException("valueName");
            if (value == null)
                throw new ArgumentNullException("value");

            RegistryValueKind kind = RegistryValueKind.None;
            Type valueType = value.GetType();

            if (valueType == typeof(string))
                kind = RegistryValueKind.String;
            else if (valueType == typeof(int))
                kind = RegistryValueKind.DWord;
            else
                throw new InvalidOperationException("Unknown type of value parameter");

            Registry.SetValue(keyPath, valueName, value, kind);
        }
        
        #endregion

    }
}
