/*
 * Declares COM interfaces through which managed code calls existing COM objects by dispatch ID: a
 * message listener that takes a Message by reference and exposes an id, and a builder that views,
 * exposes and shuts down a Framework and holds a standalone flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


#pragma warning disable 1591

namespace XBF110
{
    [ComImport()]
    [Guid("7CB44828-54B3-44D5-9A3E-1689CDD2727A")]
    public interface _IMessageListener
    {
        [DispId(1610809345)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReceiveMessage([In][Out][MarshalAs(UnmanagedType.Interface)] ref Message msg);

        string id { [DispId(1745027072)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}

namespace XBFU110
{
    [ComImport]
    [Guid("FB6081FC-3374-4AC6-8C0B-5C715A67D84A")]
    public interface _CXBuilder
    {
        /// <summary>
        /// oFramework is marshalled as a VARIANT by reference and may be omitted.
        /// </summary>
        [DispId(1610809348)]
        void View([In][Out][Optional][MarshalAs(UnmanagedType.Struct)] ref object oFramework, [In] bool bViewUI = false);

        XBF110.Framework Framework { [DispId(1745027075)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1610809349)]
        int ShutDown([In][Out][Optional] ref bool bNoSave);

        /// <summary>
        /// StandAlone is declared as an explicit setter and getter sharing one DispId, because its
        /// setter takes the value by reference, which a C# property setter cannot express.
        /// </summary>
        [SpecialName]
        [DispId(1745027073)]
        void set_StandAlone([In][Out] ref bool value);

        [SpecialName]
        [DispId(1745027073)]
        bool get_StandAlone();
    }
}
