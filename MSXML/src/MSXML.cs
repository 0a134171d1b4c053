/*
 * Declares managed views of the MSXML DOM node, node list and named node map interfaces, bound by
 * Guid through ComImport so managed code can call native objects. A node yields its children as a
 * node list and its attributes as a named node map, and both of these return nodes again, so
 * traversal moves among the three. TypeIdentifier marks each interface for type equivalence.
 */
namespace MSXML2 {
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Collections;
    using System.Runtime.CompilerServices;
    
    
    [    TypeIdentifierAttribute()]
    [    GuidAttribute("2933BF83-7B36-11D2-B20E-00C04F983E60")]
    [    ComImport()]
    [    DefaultMemberAttribute("item")]
    public interface IXMLDOMNamedNodeMap : System.Collections.IEnumerable {
        /// <summary>
        /// The name is passed as a BSTR and the found node comes back as an interface pointer.
        /// </summary>
        [    DispId(83)]
        [    return: MarshalAs(UnmanagedType.Interface)]
        IXMLDOMNode getNamedItem([In()] [MarshalAs(UnmanagedType.BStr)] string name);
    }

    [    GuidAttribute("2933BF80-7B36-11D2-B20E-00C04F983E60")]
    [    ComImport()]
    [    TypeIdentifierAttribute()]
    public interface IXMLDOMNode {
        // The _VtblGap methods hold the native slots of the members not declared here
        // (nodeName; nodeType, parentNode; firstChild to nextSibling; insertBefore to definition),
        // so each declared member lands on its own slot.
        void _VtblGap1_1();
        /// <summary>
        /// UnmanagedType.Struct marshals the value as a VARIANT, which surfaces here as object in
        /// both directions.
        /// </summary>
        object nodeValue {
            [    DispId(3)]
            [    return: MarshalAs(UnmanagedType.Struct)]
            get;
            [    DispId(3)]
            [    param: In()]
            [    param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
        void _VtblGap2_2();
        IXMLDOMNodeList childNodes {
            [    DispId(7)]
            [    return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        void _VtblGap3_4();
        IXMLDOMNamedNodeMap attributes {
            [    DispId(12)]
            [    return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Members and gaps must keep this order, since moving one would bind its calls to another
        /// native slot.
        /// </summary>
        void _VtblGap4_12();
        object nodeTypedValue {
            [    DispId(25)]
            [    return: MarshalAs(UnmanagedType.Struct)]
            get;
            [    DispId(25)]
            [    param: In()]
            [    param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

    }

    [    TypeIdentifierAttribute()]
    [    GuidAttribute("2933BF82-7B36-11D2-B20E-00C04F983E60")]
    [    ComImport()]
    public interface IXMLDOMNodeList : System.Collections.IEnumerable {
        /// <summary>
        /// IndexerName publishes the indexer as item, the native member name.
        /// </summary>
        [    IndexerName("item")]
        IXMLDOMNode this[[In()] int index] {
            [    DispId(0)]
            [    return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        int length {
            [    DispId(74)]
            get;
        }

    }
}
