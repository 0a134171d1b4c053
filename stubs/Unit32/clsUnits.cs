// Stand-in for the Unit32 COM class clsUnits (outside code, no COM here): converts English values to
// metric (CnvToDevice) and back (CnvFromDevice) when CurrentUnitOfMeasure is nMETRIC; in nENGLISH the
// value is passed through. Factors are computed from the base units that each UnitCnv code names.
using System;

namespace Unit32
{
    public class clsUnits
    {
        private const double FT = 0.3048, LB = 0.45359237, GAL = 3.785411784, BTU = 1055.05585262;
        private const double FT2 = FT * FT, FT3 = FT2 * FT, KCAL = 4186.8, INWG = 0.249082;
        private const double TON_KW = 12000.0 * BTU / 3600.0 / 1000.0, BTUH_W = BTU / 3600.0;

        public UnitOfMeasure CurrentUnitOfMeasure { get; set; }

        /// <summary>Number of conversions (the last UnitCnv code).</summary>
        public int Count => (int) UnitCnv.LAST_CNV;

        public double CnvToDevice(double englishValue, UnitCnv units)
        {
            if (CurrentUnitOfMeasure != UnitOfMeasure.nMETRIC) return englishValue;
            switch (units)
            {
                case UnitCnv.F_TO_C: return (englishValue - 32.0) / 1.8;
                case UnitCnv.F_TO_K: return (englishValue + 459.67) / 1.8;
            }
            return englishValue * Factor(units);
        }

        public double CnvFromDevice(double deviceValue, UnitCnv units)
        {
            if (CurrentUnitOfMeasure != UnitOfMeasure.nMETRIC) return deviceValue;
            switch (units)
            {
                case UnitCnv.F_TO_C: return deviceValue * 1.8 + 32.0;
                case UnitCnv.F_TO_K: return deviceValue * 1.8 - 459.67;
            }
            return deviceValue / Factor(units);
        }

        private static double Factor(UnitCnv units)
        {
            switch (units)
            {
                case UnitCnv.SQFT_TO_SQM: return FT2;
                case UnitCnv.SQFTTON_TO_SQMKW: return FT2 / TON_KW;
                case UnitCnv.EER_TO_COP: return BTUH_W;
                case UnitCnv.KBTU_TO_MJ: return BTU / 1000.0;
                case UnitCnv.KWH_TO_MJ: return 3.6;
                case UnitCnv.TONHR_TO_KWH: return TON_KW;
                case UnitCnv.KBTUSQFT_TO_MJSQM: return BTU / 1000.0 / FT2;
                case UnitCnv.BTUSQFT_TO_KJSQM: return BTU / 1000.0 / FT2;
                case UnitCnv.BTUCUFT_TO_KCALM3: return BTU / KCAL / FT3;
                case UnitCnv.BTUGAL_TO_KCALL: return BTU / KCAL / GAL;
                case UnitCnv.CFM_TO_M3S: return FT3 / 60.0;
                case UnitCnv.CFM_TO_M3H: return FT3 * 60.0;
                case UnitCnv.CFM_TO_LPS: return FT3 * 1000.0 / 60.0;
                case UnitCnv.GPM_TO_LPS: return GAL / 60.0;
                case UnitCnv.CFMSQFT_TO_LSSQM: return FT3 * 1000.0 / 60.0 / FT2;
                case UnitCnv.CFMTON_TO_LSKW: return FT3 * 1000.0 / 60.0 / TON_KW;
                case UnitCnv.GPMTON_TO_LSKW: return GAL / 60.0 / TON_KW;
                case UnitCnv.INCH_TO_MM: return 25.4;
                case UnitCnv.FT_TO_M:
                case UnitCnv.FTS_TO_MS: return FT;
                case UnitCnv.FPM_TO_MS: return FT / 60.0;
                case UnitCnv.LB_TO_KG: return LB;
                case UnitCnv.LBSQFT_TO_KGSQM: return LB / FT2;
                case UnitCnv.LBTONHR_TO_KGKWH: return LB / TON_KW;
                case UnitCnv.LBCUFT_TO_KGM3: return LB / FT3;
                case UnitCnv.TONS_TO_KW: return TON_KW;
                case UnitCnv.BHP_TO_KW: return 9.8095;
                case UnitCnv.HP_TO_KW: return 0.745699872;
                case UnitCnv.BTUHR_TO_W:
                case UnitCnv.MBH_TO_KW:
                case UnitCnv.KBTU_TO_KWH: return BTUH_W;
                case UnitCnv.WSQFT_TO_WSQM: return 1.0 / FT2;
                case UnitCnv.BTUHRSQFT_TO_WSQM: return BTUH_W / FT2;
                case UnitCnv.MBHTON_TO_IKWKW: return BTUH_W / TON_KW;
                case UnitCnv.KWTON_TO_IKWKW: return 1.0 / TON_KW;
                case UnitCnv.FTWG_TO_KPA: return 12.0 * INWG;
                case UnitCnv.INWG_TO_KPA: return INWG;
                case UnitCnv.INWG_TO_PA: return INWG * 1000.0;
                case UnitCnv.PSI_TO_KPA:
                case UnitCnv.PSIG_TO_KPA:
                case UnitCnv.PSIA_TO_KPA: return LB * 9.80665 / (0.0254 * 0.0254) / 1000.0;
                case UnitCnv.BTULBF_TO_KJKGK: return BTU / 1000.0 / LB * 1.8;
                case UnitCnv.R_TO_K: return 1.0 / 1.8;
                case UnitCnv.BTUHRFTF_TO_WMK: return BTUH_W / FT * 1.8;
                case UnitCnv.HRSQFTFBTU_TO_SQMKW:
                case UnitCnv.HRSQFTFBTU_TO_SQMKKW: return FT2 / 1.8 / (BTUH_W / 1000.0);
                case UnitCnv.BTUHRSQFTF_TO_WSQMK: return BTUH_W / FT2 * 1.8;
                case UnitCnv.LBFTHR_TO_PAS: return LB / FT / 3600.0;
                case UnitCnv.CUFT_TO_M3:
                case UnitCnv.CFH_TO_M3H: return FT3;
                case UnitCnv.GAL_TO_L:
                case UnitCnv.GPH_TO_LH: return GAL;
                case UnitCnv.BTULB_TO_KJKG: return BTU / 1000.0 / LB;
                case UnitCnv.KWHLB_TO_KWHKG: return 1.0 / LB;
                case UnitCnv.KBTULB_TO_KWHKG: return BTUH_W / LB;
                case UnitCnv.LBHR_TO_KGS: return LB / 3600.0;
                case UnitCnv.HPTON_TO_KWKW: return 0.745699872 / TON_KW;
                case UnitCnv.NO_CONV:
                case UnitCnv.KW_TO_KW:
                case UnitCnv.BHP_TO_BHP:
                case UnitCnv.KWH_TO_KWH:
                case UnitCnv.PCT_TO_PCT: return 1.0;
            }
            throw new ArgumentOutOfRangeException(nameof(units));
        }
    }
}
