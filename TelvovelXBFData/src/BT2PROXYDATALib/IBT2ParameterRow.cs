/*
 * One row of parameter data: a VARIANT cell accessor indexed by int, exposed as Values to other
 * .NET languages, and an Invalid flag for the row that can be read and written.
 */
namespace BT2PROXYDATALib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("8A8ED5B7-51BA-11D3-984F-00104BCD0EE9")]
	public interface IBT2ParameterRow
	{
		[IndexerName("Values")]
		object this[int iIndex]
		{
			[DispId(301)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(301)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		bool Invalid
		{
			[DispId(302)]
			get;
			[DispId(302)]
			[param: In]
			set;
		}
	}
}
