/*
 * Contract for a rules engine session. It loads a configurator from an IConfiguration, finds
 * parameters by full name, reads and writes their values, and raises events for single and batched
 * parameter changes, with its lifecycle reported through State.
 */
namespace Telvovel.XBF.Rules
{
	using System;
	using System.Collections.Generic;

	public interface IPrimusRules : IXBObject, IDisposable
	{
		bool BatchParameterChanges { get; set; }
		bool IsBusy { get; }
		bool IsLoaded { get; }
		string LoadedSessionID { get; }
		RulesState State { get; }

		event EventHandler<EventArgs> InlineCalcFlagSet;
		event EventHandler<ParameterChangedEventArgs> ParameterChanged;
		event EventHandler<ParametersChangedEventArgs> ParametersChanged;

        IParameter GetParameter(string fullName);
        object GetParameterValue(string fullName);
        /// <summary>
        /// Takes up to three optional lists of name/value updates, each defaulting to null, named
        /// for before load, after load and after initialization, and returns a bool.
        /// </summary>
        bool LoadConfigurator(IConfiguration configuration, IEnumerable<KeyValuePair<string, object>> preLoadParameterUpdates = null, IEnumerable<KeyValuePair<string, object>> postLoadParameterUpdates = null, IEnumerable<KeyValuePair<string, object>> postInitializedParameterUpdates = null);
        bool ParameterExists(string fullName);
        void PersistConfiguration(IConfiguration configuration);
        /// <summary>
        /// PreloadValue and SetValue each have two overloads: one for a single name/value pair and
        /// one for a sequence of pairs.
        /// </summary>
        void PreloadValue(IEnumerable<KeyValuePair<string, object>> parameters);
        void PreloadValue(string fullName, object value);
        void SetValue(IEnumerable<KeyValuePair<string, object>> parameters);
        void SetValue(string fullName, object value);
        void StartRulesSession();
        void StopRulesSession();
        void UnloadConfigurator();
    }
}
