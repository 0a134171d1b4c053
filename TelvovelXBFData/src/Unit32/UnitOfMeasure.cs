namespace Unit32 {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    ///The definition of the nested class __MIDL___MIDL_itf_build_098_0235_0004 was moved to outside the owner class to satisfy CLS.
    ///</summary>
    /// <remarks>
    ///Original Module Name : __MIDL___MIDL_itf_build_098_0235_0004
    ///</remarks>
    [TypeIdentifierAttribute("95859254-daf4-11d2-b35b-00400548966b", "Unit32.UnitOfMeasure")]
    [GuidAttribute("95859252-DAF4-11D2-B35B-00400548966B")]
    public enum UnitOfMeasure {
        
        /// <remarks>
        ///Original Name: nENGLISH
        ///</remarks>
        nENGLISH = 0,
        
        /// <remarks>
        ///Original Name: nMETRIC
        ///</remarks>
        nMETRIC = 1,
    }
}
