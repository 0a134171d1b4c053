/*
 * COM interop view of a configurator object, which IBT2ConfigurationLibrary.CreateConfigurator
 * returns. It exposes the root of the parameters, calls to prepare, initialize, reset and
 * transiently initialize the configuration, and a read-write server proxy, each bound to a fixed
 * DispId.
 */
using BT2PROXYDATALib;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace BT2CONFIGINTERFACELib
{
	[ComImport()]
	[Guid("E0404303-060B-11D2-A3AE-00609729C9B1")]
	public interface IBT2Configurator
	{
		IBT2ParameterBase Parameters
		{
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(104)]
		void Prepare();

		[DispId(105)]
		void InitConfig();

		[DispId(107)]
		void ResetConfig();

		IBT2ServerProxy ServerProxy
		{
			[DispId(108)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(108)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}

		[DispId(111)]
		void TransientInitConfig();
	}
}
