/*
 * COM interop view of one column of a parameter's data table. It has a read-write Caption passed
 * as a BSTR and a read-write BT2DataType.
 */
namespace BT2PROXYDATALib
{
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("8A8ED5B3-51BA-11D3-984F-00104BCD0EE9")]
	public interface IBT2ParameterColumn
	{
		string Caption
        {
            [DispId(502)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(502)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

		BT2DataType DataType
        {
			[DispId(503)]
			get;
			[DispId(503)]
			[param: In]
			set;
        }
	}
}
