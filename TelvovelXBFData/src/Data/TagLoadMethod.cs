/*
 * Lists the possible outcomes of a tag load, which TagLoadException stores.
 */
namespace Telvovel.XBF.Data
{
    internal enum TagLoadMethod
    {
        LoadFailed,
        LoadedAlready,
        LoadFromXML,
        LoadFromStream,
        LoadWithoutTag
    } ;
}
