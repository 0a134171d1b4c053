/*
 * COM collection of parameter columns, with a Count, a VARIANT-keyed indexer and a read-write
 * PrimaryColumn number.
 */
namespace BT2PROXYDATALib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("8A8ED5B1-51BA-11D3-984F-00104BCD0EE9")]
	public interface IBT2ParameterColumns
	{
		int Count
		{
			[DispId(401)]
			get;
		}

		/// <summary>
		/// Exposed as Columns to other .NET languages. It returns the BT2ParameterColumn class type
		/// rather than IBT2ParameterColumn.
		/// </summary>
		[IndexerName("Columns")]
		BT2ParameterColumn this[[In, MarshalAs(UnmanagedType.Struct)] object vIndex]
        {
            [DispId(402)]
            [return: MarshalAs(UnmanagedType.Interface)]
			get;
        }

		int PrimaryColumn
		{
			[DispId(403)]
			get;
			[DispId(403)]
			[param: In]
			set;
		}
	}
}
