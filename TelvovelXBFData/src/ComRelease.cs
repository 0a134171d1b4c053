using System.Runtime.InteropServices;

namespace Telvovel.XBF
{
    /// <summary>
    /// Releases COM objects; managed objects standing in for COM servers have nothing to release.
    /// </summary>
    internal static class ComRelease
    {
        public static int Release(object o)
        {
            return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
        }

        public static int FinalRelease(object o)
        {
            return Marshal.IsComObject(o) ? Marshal.FinalReleaseComObject(o) : 0;
        }
    }
}
