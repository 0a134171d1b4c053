/*
 * COM interop view of a named node in a tree: Name and Fullname come back as BSTR strings, and
 * SubObjects returns the node's children as an IBT2LogicObjects collection.
 */
namespace BT2CONFIGINTERFACELib
{
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("E0404304-060B-11D2-A3AE-00609729C9B1")]
	public interface IBT2LogicObject
	{
		string Name
		{
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		string Fullname
		{
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		IBT2LogicObjects SubObjects
		{
			[DispId(104)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
