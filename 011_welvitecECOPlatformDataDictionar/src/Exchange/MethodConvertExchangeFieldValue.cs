/*
 * Delegate that turns a raw Exchange string into a cached field value.
 */
namespace welvitec.ECOPlatform.DataDictionary.Exchange
{
    internal delegate ExchangeCachedFieldValue MethodConvertExchangeFieldValue(string exchangeValue);
}
