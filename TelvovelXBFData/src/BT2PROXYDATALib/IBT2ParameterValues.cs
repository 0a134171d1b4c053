/*
 * Read-only collection of data rows: RowCount and an int indexer, exposed as Rows, that returns
 * BT2ParameterRow objects as interface pointers.
 */
namespace BT2PROXYDATALib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("8A8ED5B5-51BA-11D3-984F-00104BCD0EE9")]
	public interface IBT2ParameterValues
	{
		int RowCount {
			[DispId(201)]
			get;
		}

		[IndexerName("Rows")]
		BT2ParameterRow this[int iIndex]
        {
            [DispId(202)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
	}
}
