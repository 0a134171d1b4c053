/*
 * Contract for the constraints on a parameter's values. They are held as Rows with named Columns,
 * plus key strings naming the value column, the description column and two sets of min, max and
 * index columns.
 */
namespace Telvovel.XBF.Rules
{
	using System;
	using System.Collections.Generic;

	public interface IParameterConstraints : IXBObject, IDisposable
	{
		IDictionary<string, ParameterConstraintColumn> Columns { get; }
		string DescriptionKey { get; }
		string Index1Key { get; }
		string Index2Key { get; }
		string Max1Key { get; }
		string Max2Key { get; }
		string Min1Key { get; }
		string Min2Key { get; }
		IList<ParameterConstraintRow> Rows { get; }
		string ValueKey { get; }

		void Clear();
		bool ContainsValue(string value);
		/// <summary>
		/// GetIndex, GetMax and GetMin take a byte range number that defaults to 1, while
		/// IsValueInRange requires one.
		/// </summary>
		double GetIndex(byte rangeNum = 1);
		double GetMax(byte rangeNum = 1);
		double GetMin(byte rangeNum = 1);
		string GetValueDescription(string value);
		IList<ValueDescriptionPair> GetValueDescriptionList();
		bool IsValueInRange(byte rangeNum, double value);
    }
}
