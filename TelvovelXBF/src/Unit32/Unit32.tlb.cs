namespace Unit32
{
    using System;
    using System.Runtime.InteropServices;

    // 95859252-DAF4-11D2-B35B-00400548966B
    /// <summary>
    /// Unit systems supported
    /// </summary>
    [TypeIdentifier("95859254-daf4-11d2-b35b-00400548966b", "Unit32.UnitOfMeasure"), Guid("95859252-DAF4-11D2-B35B-00400548966B")]
    public enum UnitOfMeasure
    {
        /// <summary>
        /// English unit of measure
        /// </summary>
        nENGLISH,
        /// <summary>
        /// Metric unit of measure
        /// </summary>
        nMETRIC
    }

    /// <summary>
    /// Unit conversion enumeration
    /// </summary>
    [TypeIdentifier("95859254-daf4-11d2-b35b-00400548966b", "Unit32.UnitCnv"), Guid("95859253-DAF4-11D2-B35B-00400548966B")]
    public enum UnitCnv
    {
        /// <summary>
        /// 0
        /// </summary>
        NO_CONV,
        /// <summary>
        /// (1) Sq. foot to sq. meter
        /// </summary>
        SQFT_TO_SQM,
        /// <summary>
        /// (2) Area tonnage to area kW
        /// </summary>
        SQFTTON_TO_SQMKW,
        /// <summary>
        /// (3) EER to heat rejection ratio (COP)
        /// </summary>
        EER_TO_COP,
        /// <summary>
        /// (4) kBtu to megajoule
        /// </summary>
        KBTU_TO_MJ,
        /// <summary>
        /// (5) kWh to megajoule
        /// </summary>
        KWH_TO_MJ,
        /// <summary>
        /// (6) ton-hr to kWh
        /// </summary>
        TONHR_TO_KWH,
        /// <summary>
        /// (7) kBtu/sq.ft. to megajoule/sq. meter
        /// </summary>
        KBTUSQFT_TO_MJSQM,
        /// <summary>
        /// (8) Btu/hr-sq.ft. to kilojoule/hr-sq. meter
        /// </summary>
        BTUSQFT_TO_KJSQM,
        /// <summary>
        /// (9) Btu/cu.ft to kcal/cu.m
        /// </summary>
        BTUCUFT_TO_KCALM3,
        /// <summary>
        /// (10) Btu/gal. to kcal/liter
        /// </summary>
        BTUGAL_TO_KCALL,
        /// <summary>
        /// (11) cfm to cu. m/s
        /// </summary>
        CFM_TO_M3S,
        /// <summary>
        /// (12) cfm to cu. m/hr
        /// </summary>
        CFM_TO_M3H,
        /// <summary>
        /// (13) cfm to l/s
        /// </summary>
        CFM_TO_LPS,
        /// <summary>
        /// (14) gpm to l/s
        /// </summary>
        GPM_TO_LPS,
        /// <summary>
        /// (15) cfm/sq.ft. to l/s:sq. m
        /// </summary>
        CFMSQFT_TO_LSSQM,
        /// <summary>
        /// (16) cfm/ton to l/s:kW
        /// </summary>
        CFMTON_TO_LSKW,
        /// <summary>
        /// (17) gpm/ton to l/s:kW
        /// </summary>
        GPMTON_TO_LSKW,
        /// <summary>
        /// (18) inch to mm (25.4 exactly)
        /// </summary>
        INCH_TO_MM,
        /// <summary>
        /// (19) ft to m (0.3048 exactly)
        /// </summary>
        FT_TO_M,
        /// <summary>
        /// (20) lb to kg
        /// </summary>
        LB_TO_KG,
        /// <summary>
        /// (21) lb/sq.ft. to kg/sq. m
        /// </summary>
        LBSQFT_TO_KGSQM,
        /// <summary>
        /// (22) lb/ton-hr to kg/kWh
        /// </summary>
        LBTONHR_TO_KGKWH,
        /// <summary>
        /// (23) lb/cu.ft to kg/cu.m
        /// </summary>
        LBCUFT_TO_KGM3,
        /// <summary>
        /// (24) tons to kW
        /// </summary>
        TONS_TO_KW,
        /// <summary>
        /// (25) boiler horsepower to kW (9.8095)
        /// </summary>
        BHP_TO_KW,
        /// <summary>
        /// (26) horsepower to kW
        /// </summary>
        HP_TO_KW,
        /// <summary>
        /// (27) Btu/hr to W
        /// </summary>
        BTUHR_TO_W,
        /// <summary>
        /// (28) mbh to kW
        /// </summary>
        MBH_TO_KW,
        /// <summary>
        /// (29) kW to kW
        /// </summary>
        KW_TO_KW,
        /// <summary>
        /// (30) W/sq.ft. to W/sq. m
        /// </summary>
        WSQFT_TO_WSQM,
        /// <summary>
        /// (31) Btu/hr-sq.ft. to W/sq. m
        /// </summary>
        BTUHRSQFT_TO_WSQM,
        /// <summary>
        /// (32) mBh/ton to IKW/kW
        /// </summary>
        MBHTON_TO_IKWKW,
        /// <summary>
        /// (33) kW/ton to IKW/kW
        /// </summary>
        KWTON_TO_IKWKW,
        /// <summary>
        /// (34) FtWg to kPa
        /// </summary>
        FTWG_TO_KPA,
        /// <summary>
        /// (35) InWg to kPa
        /// </summary>
        INWG_TO_KPA,
        /// <summary>
        /// (36) psi to kPa
        /// </summary>
        PSI_TO_KPA,
        /// <summary>
        /// (37) Btu:lb:deg.F to kJ:kg:deg.K
        /// </summary>
        BTULBF_TO_KJKGK,
        /// <summary>
        /// (38) deg.F to deg.C
        /// </summary>
        F_TO_C,
        /// <summary>
        /// (39) deg.R to deg.K
        /// </summary>
        R_TO_K,
        /// <summary>
        /// (40) deg.F to deg.K
        /// </summary>
        F_TO_K,
        /// <summary>
        /// (41) Btu-ft:hr-sq.ft-deg.F to watt-m:sq.m-deg.K
        /// </summary>
        BTUHRFTF_TO_WMK,
        /// <summary>
        /// (42) hr-sq.ft-deg.F/Btu to sq.m-deg.K/kW
        /// </summary>
        HRSQFTFBTU_TO_SQMKW,
        /// <summary>
        /// (43) htsq.mft-deg.F/Btu to sq.mkm-deg.K/kW
        /// </summary>
        HRSQFTFBTU_TO_SQMKKW,
        /// <summary>
        /// (44) Btu/hr-sq.ft.-deg.F to kW/sq.m-deg.K
        /// </summary>
        BTUHRSQFTF_TO_WSQMK,
        /// <summary>
        /// (45) ft/sec to m/sec
        /// </summary>
        FTS_TO_MS,
        /// <summary>
        /// (46) fpm to m/sec
        /// </summary>
        FPM_TO_MS,
        /// <summary>
        /// (47) MuEng to Pa-sec
        /// </summary>
        LBFTHR_TO_PAS,
        /// <summary>
        /// (48) cubic feet to cubic meters
        /// </summary>
        CUFT_TO_M3,
        /// <summary>
        /// (49) Gal to litres
        /// </summary>
        GAL_TO_L,
        /// <summary>
        /// (50) cfh to cu m/hr
        /// </summary>
        CFH_TO_M3H,
        /// <summary>
        /// (51) gph to l/hr
        /// </summary>
        GPH_TO_LH,
        /// <summary>
        /// (52) psi gauge to kPa
        /// </summary>
        PSIG_TO_KPA,
        /// <summary>
        /// (53) Btu/lb to kilojoule/kg (2.326 exactly)
        /// </summary>
        BTULB_TO_KJKG,
        /// <summary>
        /// (54) boiler hp to boiler hp
        /// </summary>
        BHP_TO_BHP,
        /// <summary>
        /// (55) InWg to pascals
        /// </summary>
        INWG_TO_PA,
        /// <summary>
        /// (56) kBtu to kWh
        /// </summary>
        KBTU_TO_KWH,
        /// <summary>
        /// (57) kWh to kWh
        /// </summary>
        KWH_TO_KWH,
        /// <summary>
        /// (58) psi absolute to kPa
        /// </summary>
        PSIA_TO_KPA,
        /// <summary>
        /// (59) kWh per lb to kWh per kg
        /// </summary>
        KWHLB_TO_KWHKG,
        /// <summary>
        /// (60) kBtu per lb to kWh per kg
        /// </summary>
        KBTULB_TO_KWHKG,
        /// <summary>
        /// (61) pct to pct
        /// </summary>
        PCT_TO_PCT,
        /// <summary>
        /// (62) lb/hr to kilogram/sec
        /// </summary>
        LBHR_TO_KGS,
        /// <summary>
        /// (63) hp/ton to kw/kw
        /// </summary>
        HPTON_TO_KWKW,
        //
        // Local definitions for quick checks
        //
        /// <summary>
        /// (01) Sq. foot to sq. meter
        /// </summary>
        FIRST_CNV = SQFT_TO_SQM,
        /// <summary>
        /// (63) hp/ton to kw/kw
        /// </summary>
        LAST_CNV = HPTON_TO_KWKW
    }
}
