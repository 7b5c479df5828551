/*
 * Delegate that reads a list of items from a cache file path.
 */
using System.Collections.Generic;

namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    delegate IList<T> MethodLoadCollection<T>(string filePath);
}
