/*
 * Loads one object from a file path; covariant T accepts loaders of derived types.
 */
namespace welvitec.ECOPlatform.DataDictionary.BinaryCache
{
    delegate T MethodLoadObject<out T>(string filePath);
}
