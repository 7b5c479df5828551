/*
 * Delegate that maps a storage name to a cache file path.
 */
namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    delegate string MethodGetPath(string storageName);
}
