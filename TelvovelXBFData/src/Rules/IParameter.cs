/*
 * Contract for one rules parameter, which is disposable and keyable. It has read-only metadata,
 * state flags and constraints, a settable Value, a ParameterChanged event, and typed getters for
 * the value as bool, decimal, double, int or string.
 */
namespace Telvovel.XBF.Rules
{
	using System;

	public interface IParameter : IXBObject, IDisposable, IKeyable
	{
		IParameterConstraints Constraints { get; }
		ParamDataType DataType { get; }
		string Description { get; }
		bool Enabled { get; }
		string Form { get; }
		string FullName { get; }
		string GroupFullName { get; }
		string Name { get; }
		bool Valid { get; }
		object Value { get; set; }
		string ValueDescription { get; }
		bool Visible { get; }

		event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        bool GetValueAsBool();
        decimal GetValueAsDecimal();
        double GetValueAsDouble();
        int GetValueAsInt();
        string GetValueAsString();
    }
}
