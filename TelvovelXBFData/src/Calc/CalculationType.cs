namespace Telvovel.XBF.Calc
{
	/// <summary>
	/// Calculation Types
	/// </summary>
	public enum CalculationType
	{
		/// <summary>
		/// Accepted XML for Performance Calculations.
		/// </summary>
		Performance,

		/// <summary>
		/// Accepted XML for Inline calculations, i.e. Metric/English conversions.
		/// </summary>
		Inline,
	}
}
