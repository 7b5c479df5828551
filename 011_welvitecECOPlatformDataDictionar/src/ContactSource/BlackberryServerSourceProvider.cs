/*
 * Reads BlackBerry server contacts through the OLE base provider and supplies a query built from
 * configuration. MakeQuery runs once, in the constructor's call to the base, so the choice of
 * phone column is fixed for the provider's life. Columns are matched by their OLE attribute.
 * TranslateProperyValue turns the protocol number into a configured name and trims the Exchange
 * server field before the base translation is used for everything else.
 */
using System;
using System.Linq;

namespace welvitec.ECOPlatform.DataDictionary.ContactSource
{
	public sealed class BlackberryServerSourceProvider : OleSourceProvider
	{
        #region Constructors

        internal BlackberryServerSourceProvider(string sourceName, Action<int> setCompletion, int minCompletion, int maxCompletion, string[] specificColumns, string connectionString)
            : base(sourceName, ContactSourceProviderType.BlackberryEnterpriseServerer, setCompletion, minCompletion, maxCompletion, specificColumns, connectionString, MakeQuery())
        {
        }

        #endregion Constructors

        protected override SourceProviderColumn GetSourceColumnByName(string columnName)
        {
            // The OLE attribute is lower-cased but columnName is not, so a columnName must already
            // be lower case to match; columns without an OLE attribute are skipped.
            return Columns.FirstOrDefault(item => item.OleAttr != null && item.OleAttr.ToLower() == columnName);
        }

        /// <summary>
        /// With no phone type configured, or the enum's default value, the phone-column placeholder
        /// is removed from the query template. Otherwise the placeholder is replaced by the phone
        /// column text, whose field-name placeholder is set to the enum's name.
        /// </summary>
        private static string MakeQuery()
        {
            HHMobileType phoneType = DataDictionaryContainer.eData.BlackberryPhoneNumberType.HasValue
                                         ? DataDictionaryContainer.eData.BlackberryPhoneNumberType.Value
                                         : default(HHMobileType);

            if (phoneType == default(HHMobileType))
            {
                return DataDictionaryContainer.eData.BlackberryServerQuerry.Replace(
                    DataDictionaryContainer.eData.BlackberryPhoneNumberColumnName, string.Empty);
            }

            return DataDictionaryContainer.eData.BlackberryServerQuerry.Replace(
                DataDictionaryContainer.eData.BlackberryPhoneNumberColumnName,
                DataDictionaryContainer.eData.BlackberryPhoneNumberColumn.Replace(
                    DataDictionaryContainer.eData.BlackberryPhoneNumberFieldName, phoneType.ToString()));
        }

        /// <summary>
        /// Only non-null values of the two configured fields get special handling.
        /// </summary>
        protected override object TranslateProperyValue(string propName, object propValue)
        {
            if (propValue != null)
            {
                if (propName == DataDictionaryContainer.eData.BlackberryContactProtocolField)
                {
                    int protocol;
                    // A non-numeric protocol falls through to the base translation. Protocol n
                    // (1..Length) is the n-th value; a number outside gives an empty string.
                    if (int.TryParse(propValue.ToString(), out protocol))
                    {
                        if (protocol > 0 && protocol <= DataDictionaryContainer.eData.BlackberryContactProtocolValues.Length)
                        {
                            return DataDictionaryContainer.eData.BlackberryContactProtocolValues[protocol - 1];
                        }
                        return string.Empty;
                    }
                }
                else if (propName == DataDictionaryContainer.eData.BlackberryContactExchangeServerField)
                {
                    // The part after the configured marker, up to the next '/', is returned, and
                    // the marker is matched ignoring case: with marker 'srv=', "a/SRV=MAIL01/b"
                    // gives "MAIL01". Without the marker the whole string is returned, and the
                    // base translation is never applied to this field.
                    string server = propValue.ToString();
                    int index = server.IndexOf(DataDictionaryContainer.eData.BlackberryContactExchangeServerValue, StringComparison.InvariantCultureIgnoreCase);
                    if (index > -1)
                    {
                        server = server.Substring(index + DataDictionaryContainer.eData.BlackberryContactExchangeServerValue.Length);
                        index = server.IndexOf('/');
                        if (index > -1)
                        {
                            server = server.Substring(0, index);
                        }
                    }
                    return server;
                }
            }

            return base.TranslateProperyValue(propName, propValue);
        }
	}
}
