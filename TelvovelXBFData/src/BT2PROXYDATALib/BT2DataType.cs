/*
 * Data types for parameter data and columns, numbered implicitly from 0 (bt2dtString) to 5
 * (bt2dtBitmap).
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace BT2PROXYDATALib
{
	[Guid("094FB2B3-258C-11D2-9791-00104BCD0EE9")]
	public enum BT2DataType
	{
		bt2dtString,
		bt2dtInteger,
		bt2dtFloat,
		bt2dtboolean,
		bt2dtDateTime,
		bt2dtBitmap

	}
}
