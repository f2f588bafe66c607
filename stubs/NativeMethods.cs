// Stand-in for Navisworks' wrapper around its native core, which belongs to Navisworks and is not in
// this library. Components.cs names it in a using alias; nothing calls it, so it has no members.
namespace Autodesk.Navisworks.Internal.ARXWrapper
{
    /// <summary>
    /// Stand-in for Navisworks' native methods.
    /// </summary>
    static class NativeMethods
    {
    }
}
