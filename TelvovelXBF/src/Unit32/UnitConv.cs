namespace Unit32
{
	public enum UnitOfMeasure
	{
		/// <summary>
		/// Zero is English, so a default UnitOfMeasure selects English units.
		/// </summary>
		nENGLISH = 0,
		nMETRIC = 1,
	};

	public enum UnitCnv
	{
		/// <summary>
		/// Zero means no conversion, so a default or uninitialized UnitCnv value performs none.
		/// </summary>
		NO_CONV = 0,
		
		/// <summary>
		/// The values are explicit and contiguous from 1 to 63; keep them unchanged if they are
		/// stored or exchanged as integers.
		/// </summary>
		SQFT_TO_SQM = 1,
		SQFTTON_TO_SQMKW = 2,
		EER_TO_COP = 3,

		//unit group: energy
		KBTU_TO_MJ = 4,
		KWH_TO_MJ = 5,
		TONHR_TO_KWH = 6,
		KBTUSQFT_TO_MJSQM = 7,
		BTUSQFT_TO_KJSQM = 8,
		BTUCUFT_TO_KCALM3 = 9,
		BTUGAL_TO_KCALL = 10,

		//unit group: flow
		CFM_TO_M3S = 11,
		CFM_TO_M3H = 12,
		CFM_TO_LPS = 13,
		GPM_TO_LPS = 14,
		CFMSQFT_TO_LSSQM = 15,
		CFMTON_TO_LSKW = 16,
		GPMTON_TO_LSKW = 17,

		//unit group: length
		INCH_TO_MM = 18,
		FT_TO_M = 19,

		//unit group: mass
		LB_TO_KG = 20,
		LBSQFT_TO_KGSQM = 21,
		LBTONHR_TO_KGKWH = 22,
		LBCUFT_TO_KGM3 = 23,

		//unit group: power
		TONS_TO_KW = 24,
		BHP_TO_KW = 25,
		HP_TO_KW = 26,
		BTUHR_TO_W = 27,
		MBH_TO_KW = 28,
		KW_TO_KW = 29,
		WSQFT_TO_WSQM = 30,
		BTUHRSQFT_TO_WSQM = 31,
		MBHTON_TO_IKWKW = 32,
		KWTON_TO_IKWKW = 33,

		//unit group: pressure
		FTWG_TO_KPA = 34,
		INWG_TO_KPA = 35,
		PSI_TO_KPA = 36,

		//unit group: specificheat
		BTULBF_TO_KJKGK = 37,

		//unit group: temperature
		F_TO_C = 38,
		R_TO_K = 39,
		F_TO_K = 40,

		//unit group: thermalconductivty
		BTUHRFTF_TO_WMK = 41,

		//unit group: thermalresistivity
		HRSQFTFBTU_TO_SQMKW = 42,
		HRSQFTFBTU_TO_SQMKKW = 43,
		BTUHRSQFTF_TO_WSQMK = 44,

		//unit group: velocity
		FTS_TO_MS = 45,
		FPM_TO_MS = 46,

		//unit group: viscosity
		LBFTHR_TO_PAS = 47,

		//unit group: volume
		CUFT_TO_M3 = 48,
		GAL_TO_L = 49,

		//unit group: volumetricflow
		CFH_TO_M3H = 50,
		GPH_TO_LH = 51,

		//unit group: pressure2
		PSIG_TO_KPA = 52,

		//unit group: specificheat2
		BTULB_TO_KJKG = 53,

		//unit group: power2
		BHP_TO_BHP = 54,

		//unit group: pressure3
		INWG_TO_PA = 55,

		//unit group: energy2
		KBTU_TO_KWH = 56,
		KWH_TO_KWH = 57,

		//unit group: pressure4
		PSIA_TO_KPA = 58,

		//unit group: wateruse
		KWHLB_TO_KWHKG = 59,
		KBTULB_TO_KWHKG = 60,

		//unit group: percent
		PCT_TO_PCT = 61,

		//unit group: massflow
		LBHR_TO_KGS = 62,

		//unit group: hprperton
		HPTON_TO_KWKW = 63,

		//  Enumeration Markers
		FIRST_CNV = SQFT_TO_SQM,
		/// <summary>
		/// FIRST_CNV and LAST_CNV alias real members, so a loop from FIRST_CNV to LAST_CNV covers 1
		/// through 63 and skips NO_CONV. A new conversion added after HPTON_TO_KWKW must also move
		/// LAST_CNV, or range loops will miss it.
		/// </summary>
		LAST_CNV = HPTON_TO_KWKW
	};
};
