/*
 * Declares a generic string-to-value conversion delegate and the message body formats, with
 * Unspecified as the zero default.
 */
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public delegate T ConvertValue<T>(string value);

    public enum ExchangeMessageBodyFormat
    {
        Unspecified = 0,
        PlainText = 1,
        HTML = 2,
        RichText = 3,
    }
}
