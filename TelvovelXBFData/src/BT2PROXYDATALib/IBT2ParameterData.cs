/*
 * COM interop view of the table behind a parameter: a data type, rows through Values and column
 * definitions through Columns. Each property can be read and written under a fixed DispId.
 */
namespace BT2PROXYDATALib
{
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("8A8ED5AF-51BA-11D3-984F-00104BCD0EE9")]
	public interface IBT2ParameterData
	{
		BT2DataType DataType
		{
			[DispId(102)]
			get;
			[DispId(102)]
			[param: In]
			set;
		}

		/// <summary>
		/// Values and Columns use the class types BT2ParameterValues and BT2ParameterColumns,
		/// marshalled as interface pointers.
		/// </summary>
		BT2ParameterValues Values
		{
			[DispId(107)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(107)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}

		BT2ParameterColumns Columns
		{
			[DispId(108)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(108)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}
	}
}
