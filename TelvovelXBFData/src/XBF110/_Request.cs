/*
 * Declares a COM-imported request interface with a read-write string name and a read-only
 * Parameters collection.
 */
namespace XBF110 {
    using System.Runtime.InteropServices;

    
    [ComImportAttribute()]
    [GuidAttribute("7FECAB1D-FC2E-4CEC-A05C-B0BB2939C953")]
    public interface _Request {
        
        /// <summary>
        /// The getter and setter share one dispatch id, as COM property accessors do, and the
        /// string is marshalled as a BSTR.
        /// </summary>
        string RequestName {
            [DispIdAttribute(1745027075)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispIdAttribute(1745027075)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        Variables Parameters {
            [DispIdAttribute(1745027072)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
