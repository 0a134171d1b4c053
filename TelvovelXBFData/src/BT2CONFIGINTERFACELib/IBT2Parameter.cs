/*
 * COM interop view of one configurator parameter. It extends IBT2LogicObject with a VARIANT Value
 * that can be read and written, a description, three read-only state flags and a BT2ParameterData
 * object for tabular data.
 */
using BT2PROXYDATALib;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace BT2CONFIGINTERFACELib
{
	[ComImport()]
	[Guid("E0404307-060B-11D2-A3AE-00609729C9B1")]
	public interface IBT2Parameter : IBT2LogicObject
	{
		/// <summary>
		/// Name and Fullname repeat the base members with the same DispIds, 101 and 102, so
		/// late-bound calls through either interface reach the same dispatch member.
		/// </summary>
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

		object Value
		{
			[DispId(201)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(201)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		string Description
		{
			[DispId(203)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		bool Invalid
		{
			[DispId(204)]
			get;
		}

		bool ReadOnly
		{
			[DispId(205)]
			get;
		}

		bool Disabled
		{
			[DispId(206)]
			get;
		}

		/// <summary>
		/// Both the new value and the old value are passed as VARIANTs.
		/// </summary>
		[DispId(207)]
		void LoadValue([In, MarshalAs(UnmanagedType.Struct)] object aValue, [In, MarshalAs(UnmanagedType.Struct)] object aOldValue);

		/// <summary>
		/// Returns the BT2ParameterData class type, not the IBT2ParameterData interface, marshalled
		/// as an interface pointer.
		/// </summary>
		BT2ParameterData Data
		{
			[DispId(211)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
