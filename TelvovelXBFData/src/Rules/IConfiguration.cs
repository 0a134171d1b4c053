/*
 * Contract for a disposable configuration that a PrimusRules instance loads and saves. It names
 * its library file, that file's modification time and a session ID, and it receives callbacks at
 * the created, loaded, prepared and initialized stages. Three of those callbacks take optional
 * name/value parameter updates that default to null.
 */
namespace Telvovel.XBF.Rules
{
	using System;
	using System.Collections.Generic;
	
	public interface IConfiguration : IDisposable
	{
		string LibraryFile { get; }
		DateTime LibraryFileModified { get; }

		void DoCreatedActions(PrimusRules rules);
		void DoInitializedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null);
		void DoLoadedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null);
		void DoPreparedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null);
		bool IsConfiguratorReusable(PrimusRules rules);
		bool Load(PrimusRules rules);
		void Save(PrimusRules rules);

		string ConfiguratorKey { get; }
		string ConfiguratorODBC { get; }
		bool IsLoadedFromStream { get; }
		bool GeneratesSAPData { get; }
		string SessionID { get; }
    }
}
