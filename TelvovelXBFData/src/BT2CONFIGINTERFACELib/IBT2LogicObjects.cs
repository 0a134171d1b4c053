/*
 * COM collection of IBT2LogicObject items with a Count. The indexer's object key is marshalled as
 * a VARIANT.
 */
namespace BT2CONFIGINTERFACELib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("E0404305-060B-11D2-A3AE-00609729C9B1")]
	public interface IBT2LogicObjects
	{
		int Count
		{
			[DispId(101)]
			get;
		}

		/// <summary>
		/// IndexerName exposes this indexer as Items to other .NET languages and to reflection.
		/// </summary>
		[IndexerName("Items")]
		IBT2LogicObject this[[In, MarshalAs(UnmanagedType.Struct)] object aIndex]
		{
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
