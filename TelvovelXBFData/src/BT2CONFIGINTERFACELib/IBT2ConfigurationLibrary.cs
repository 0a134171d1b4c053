/*
 * COM interop binding for a configuration library object: LoadBTL takes a file name as a BSTR, and
 * CreateConfigurator returns an IBT2Configurator interface pointer.
 */
namespace BT2CONFIGINTERFACELib
{
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	
	[ComImport()]
	[Guid("0748AA2F-5641-11D3-9854-00104BCD0EE9")]
	public interface IBT2ConfigurationLibrary
	{
		[DispId(102)]
		void LoadBTL([In, MarshalAs(UnmanagedType.BStr)] string strFilename);
		[DispId(103)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBT2Configurator CreateConfigurator();
	}
}
