/*
 * Wraps a COM configurator library so callers can load a rules library, build and initialize a
 * configurator for a configuration, and read and write its parameters by full name.
 * LoadConfigurator drives a state machine (LibraryLoaded, Created, Prepared, Initialized) through
 * loadLibrary, createConfigurator, prepareConfigurator and initializeConfigurator, calling the
 * configuration's action hooks between steps. Parameter objects found through the server proxy are
 * cached in two dictionaries that share the same instances. Data changes arrive through the
 * proxy's DataChange event and are reported either immediately or, in batch mode, collected during
 * a rules session and raised together when it stops. _isBusy and _state are shared by every
 * operation and are checked before public work starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telvovel.XBF.Rules
{
    public class PrimusRules : XBObject, IPrimusRules
    {
        #region Fields

        private BT2CONFIGINTERFACELib.IBT2Configurator _configurator;
        private BT2CONFIGINTERFACELib.IBT2ConfigurationLibrary _library;
        private PrimusServerProxy _serverProxy;
        private RulesState _state;
        private RulesSessionLock _rulesSessionLock;

        /// <summary>
        /// Empty means no library is loaded; terminateConfigurator uses its length to choose
        /// between LibraryLoaded and Unloaded.
        /// </summary>
        private string _loadedLibraryFile = "";

        /// <summary>
        /// Set only when initialization succeeds and cleared by reset or terminate, so IsLoaded is
        /// true only for an initialized configurator that has a session ID.
        /// </summary>
        private string _loadedSessionID = "";

        /// <summary>
        /// Full names collected during an open rules session in batch mode; being a set, a
        /// parameter changed several times in one session is reported once.
        /// </summary>
        private HashSet<string> _parametersChanged;

        /// <summary>
        /// Holds the same parameter objects as _primusParametersByFullName. terminateConfigurator
        /// releases them through this map only, so each object is released once.
        /// </summary>
        private IDictionary<int, BT2CONFIGINTERFACELib.IBT2Parameter> _primusParametersByID;

        private IDictionary<string, BT2CONFIGINTERFACELib.IBT2Parameter> _primusParametersByFullName;

        /// <summary>
        /// The constructor always overwrites this default. The value selects which of
        /// ParameterChanged or ParametersChanged can be raised.
        /// </summary>
        private bool _batchParameterChanges = true;

        private bool _isBusy;

        #endregion



        #region Constructors

        /// <summary>
        /// Creates only the library and server proxy; the configurator itself does not exist until
        /// createConfigurator runs during LoadConfigurator.
        /// </summary>
        public PrimusRules(bool batchParameterChanges)
        {
            _batchParameterChanges = batchParameterChanges;

            _parametersChanged = new HashSet<string>();

            _library = new BT2CONFIGINTERFACELib.BT2ConfigurationLibrary();
            _serverProxy = new PrimusServerProxy();

            _primusParametersByID = new Dictionary<int, BT2CONFIGINTERFACELib.IBT2Parameter>();
            _primusParametersByFullName = new Dictionary<string, BT2CONFIGINTERFACELib.IBT2Parameter>();
        }

        #endregion

        #region Destructors

        /// <summary>
        /// When disposing, the configurator, parameters, proxy and library are released in that
        /// order. In every case the references are dropped, and base.Dispose runs in the finally
        /// block even if teardown throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        terminateConfigurator();

                        _serverProxy.Dispose();

                        ComRelease.FinalRelease(_library);
                        _library = null;
                    }

                    _serverProxy = null;

                    _primusParametersByID = null;
                    _primusParametersByFullName = null;

                    _parametersChanged = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        #endregion



        #region Events

        public event EventHandler<EventArgs> InlineCalcFlagSet;

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        public event EventHandler<ParametersChangedEventArgs> ParametersChanged;

        #endregion



        #region Private Methods

        /// <summary>
        /// Runs only in the Initialized state, because GetParameterValue would otherwise throw from
        /// validateState. The value is read as dynamic so the comparison with true works on
        /// whatever the COM parameter returns; a missing parameter yields null and no event.
        /// </summary>
        private void checkInlineCalcFlag()
        {
            if (State != RulesState.Initialized)
                return;

            dynamic param = GetParameterValue("Parameters.Public.Performance.bInLineCalcs");

            if (param != null && param == true)
            {
                onInlineCalcFlagSet(new EventArgs());
            }
        }

        /// <summary>
        /// The state is set to Created only on success, because throwRulesException always throws.
        /// The DataChange handler is attached after the parameter maps are filled, so
        /// ServerProxy_DataChange can always resolve IDs that were mapped.
        /// </summary>
        private void createConfigurator(IConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            try
            {
                _configurator = _library.CreateConfigurator();
                _configurator.ServerProxy = _serverProxy;

                populateParameters();

                _serverProxy.DataChange += ServerProxy_DataChange;
            }
            catch (Exception ex)
            {
                terminateConfigurator();
                throwRulesException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            _state = RulesState.Created;
        }
        
        /// <summary>
        /// An internal rules session brackets initialization. In batch mode this gathers every
        /// change raised during InitConfig and the cascade into one ParametersChanged event when
        /// the session stops in the finally block.
        /// </summary>
        private void initializeConfigurator(IConfiguration configuration)
        {
            StartRulesSession(true);

            // A configuration loaded from a stream uses TransientInitConfig and skips the cascade
            // toggle; any other configuration gets a full InitConfig followed by
            // rulesCascadeComplete.
            var hasCurrentState = !configuration.IsLoadedFromStream;

            try
            {
                _isBusy = true;

                if (hasCurrentState)
                {
                    _configurator.InitConfig();

                    rulesCascadeComplete();
                }
                else
                {
                    _configurator.TransientInitConfig();
                }
            }
            catch (Exception ex)
            {
                terminateConfigurator();
                throwRulesException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                _isBusy = false;
                StopRulesSession(true);
            }

            // Only reached when initialization did not throw, so a failed attempt leaves the
            // session ID empty (terminateConfigurator has already cleared it).
            _loadedSessionID = configuration.SessionID;

            _state = RulesState.Initialized;
        }
        
        /// <summary>
        /// Returns without touching the state when the same file is already loaded, which lets
        /// LoadConfigurator reuse the current configurator. For a different file, the existing
        /// configurator is torn down before the new library is loaded.
        /// </summary>
        private void loadLibrary(IConfiguration configuration)
        {
            var libraryFile = configuration.LibraryFile;

            if (libraryFile == _loadedLibraryFile)
                return;

            terminateConfigurator();

            if (!System.IO.File.Exists(libraryFile))
                throw new RulesException(string.Format("Configuration file '{0}' for Configurator '{1}' could not be found.", configuration.LibraryFile, configuration.ConfiguratorKey));

            try
            {
                _library.LoadBTL(libraryFile);
            }
            catch (Exception ex)
            {
                // Cleared so that a later call with the same path retries the load instead of
                // matching the failed file.
                _loadedLibraryFile = "";
                _state = RulesState.Unloaded;
                throwRulesException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            _loadedLibraryFile = libraryFile;
            _state = RulesState.LibraryLoaded;
        }

        /// <summary>
        /// Moves Created to Prepared. _isBusy blocks other public operations during the COM call,
        /// and on failure the configurator is terminated before the exception is rethrown.
        /// </summary>
        private void prepareConfigurator()
        {
            try
            {
                _isBusy = true;

                _configurator.Prepare();
            }
            catch (Exception ex)
            {
                terminateConfigurator();
                throwRulesException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                _isBusy = false;
            }

            _state = RulesState.Prepared;
        }

        /// <summary>
        /// Builds both lookup maps from the IDs the server proxy reports. Any exception for a
        /// single ID, including a duplicate key from Dictionary.Add, is swallowed and that ID is
        /// skipped.
        /// </summary>
        private void populateParameters()
        {
            var paramBase = _configurator.Parameters;

            foreach (var paramID in _serverProxy.ParameterIDs)
            {
                BT2CONFIGINTERFACELib.IBT2Parameter param;

                try
                {
                    param = paramBase.FindParameter(paramID);

                    if (param != null)
                    {
                        var fullName = param.Fullname;

                        // IndexOf equal to zero means the full name starts with this prefix. Such
                        // parameters are released at once and never cached, so lookups by name or
                        // ID treat them as unknown.
                        if(fullName.IndexOf("Parameters.Quote") == 0)
                        {
                            ComRelease.FinalRelease(param);
                            param = null;
                        }
                        else
                        {
                            _primusParametersByID.Add(paramID, param);
                            _primusParametersByFullName.Add(fullName, param);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            ComRelease.Release(paramBase);
            paramBase = null;
        }

        /// <summary>
        /// Reuses the existing configurator for a new load. It returns to Prepared without
        /// recreating it or rebuilding the parameter maps, and clears the session ID so IsLoaded
        /// becomes false until initialization runs again.
        /// </summary>
        private void resetConfigurator()
        {
            try
            {
                _isBusy = true;
                
                _configurator.ResetConfig();
            }
            catch (Exception ex)
            {
                terminateConfigurator();
                throwRulesException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                _isBusy = false;
            }

            _loadedSessionID = "";

            _state = RulesState.Prepared;
        }

        /// <summary>
        /// Sets the switch to true and then back to false, so it always ends false. If the library
        /// has no such parameter, nothing happens.
        /// </summary>
        private void rulesCascadeComplete()
        {
            var rulesCascadeComplete = GetPrimusParameter("Parameters.Switches.bRulesCascadeComplete");

            if (rulesCascadeComplete != null)
            {
                rulesCascadeComplete.Value = true;
                rulesCascadeComplete.Value = false;
            }
        }

        /// <summary>
        /// Opens a session only when none is open; a nested start of either kind is ignored. For
        /// example, an internal start inside an external session leaves the lock External and keeps
        /// the pending change set.
        /// </summary>
        private void StartRulesSession(bool isInternal)
        {
            if (_rulesSessionLock != RulesSessionLock.None) 
                return;
            
            _parametersChanged.Clear();

            if (isInternal)
                _rulesSessionLock = RulesSessionLock.Internal;
            else
                _rulesSessionLock = RulesSessionLock.External;
        }

        /// <summary>
        /// Only the kind that opened the session can close it. After an external start, an internal
        /// stop from SetValue is a no-op, and changes keep accumulating until the caller's external
        /// stop.
        /// </summary>
        private void StopRulesSession(bool isInternal)
        {
            if (_rulesSessionLock == RulesSessionLock.None)
                return;

            if ((isInternal && _rulesSessionLock == RulesSessionLock.Internal) ||
                (!isInternal && _rulesSessionLock == RulesSessionLock.External))
            {
                // The lock is cleared in the finally block, so a throwing ParametersChanged
                // handler still ends the session. The inline flag check below is then skipped
                // because the exception propagates.
                try
                {
                    if (_parametersChanged.Count() > 0)
                        onParametersChanged(new ParametersChangedEventArgs(_parametersChanged));
                }
                finally
                {
                    _rulesSessionLock = RulesSessionLock.None;
                }

                checkInlineCalcFlag();
            }
        }

        /// <summary>
        /// Both overloads always throw, which callers rely on to skip the state assignments that
        /// follow their catch blocks.
        /// </summary>
        private void throwRulesException(string errorMsg = "", string operationName = "")
        {
            throw new RulesException(string.Format("Operation {0} failed. \n{1}", operationName, errorMsg));
        }

        private void throwRulesException(Exception ex, string operationName = "")
        {
            throw new RulesException(
                string.Format("Operation {0} failed. \nSource: {1}\nMessage: {2}\nStackTrace: {3}",
                                operationName, ex.Source, ex.Message, ex.StackTrace), ex);
        }

        /// <summary>
        /// The name map is cleared first because it shares objects with the ID map. Parameters are
        /// then removed from the ID map one at a time, using a count taken before the loop, and
        /// each is released. The proxy handler is detached and the proxy cleared.
        /// </summary>
        private void terminateConfigurator()
        {
            if (_configurator != null)
            {
                try
                {
                    _isBusy = true;

                    _primusParametersByFullName.Clear();

                    var parameterCount = _primusParametersByID.Count();
                    for (var i = 0; i < parameterCount; i++)
                    {
                        var key = _primusParametersByID.First().Key;
                        var param = _primusParametersByID.First().Value;
                        _primusParametersByID.Remove(key);

                        ComRelease.FinalRelease(param);
                        param = null;
                    }

                    ComRelease.FinalRelease(_configurator);
                    _configurator = null;

                    _serverProxy.DataChange -= ServerProxy_DataChange;
                    _serverProxy.Clear();
                }
                catch (Exception ex)
                {
                    throwRulesException(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                finally
                {
                    _isBusy = false;
                }
            }

            // These steps run even when no configurator exists, so the method also resets the
            // state from Created or Prepared back to LibraryLoaded or Unloaded.
            _loadedSessionID = "";

            if (_loadedLibraryFile.Length > 0)
                _state = RulesState.LibraryLoaded;
            else
                _state = RulesState.Unloaded;
        }

        /// <summary>
        /// Checks disposal first, so a disposed object raises ObjectDisposedException rather than a
        /// state error. The overloads differ only in how many states are accepted.
        /// </summary>
        private void validateState(RulesState requiredState, string operationName = "")
        {
            validateInitialized(operationName);

            if (State != requiredState)
                throw new InvalidOperationException(
                    string.Format("Operation {0} could not be performed because the configurator was not in the required state. \nRequired State = {1} \nCurrent State = {2}",
                    operationName, requiredState, State));
        }

        private void validateState(RulesState requiredState1, RulesState requiredState2, string operationName = "")
        {
            validateInitialized(operationName);

            if (State != requiredState1 && State != requiredState2)
                throw new InvalidOperationException(
                    string.Format("Operation {0} could not be performed because the configurator was not in one of the required states. \nRequired States = {1} \nCurrent State = {2}",
                    operationName, requiredState1 + ", " + requiredState2, State));
        }

        private void validateState(RulesState requiredState1, RulesState requiredState2, RulesState requiredState3, string operationName = "")
        {
            validateInitialized(operationName);

            if (State != requiredState1 && State != requiredState2 && State != requiredState3)
                throw new InvalidOperationException(
                    string.Format("Operation {0} could not be performed because the configurator was not in one of the required states. \nRequired States = {1} \nCurrent State = {2}",
                    operationName, requiredState1 + ", " + requiredState2 + ", " + requiredState3, State));
        }

        private void validateInitialized(string operationName = "")
        {
            if (IsDisposed)
                throw new System.ObjectDisposedException(
                    string.Format("Operation {0} could not be performed because the {1} object is already disposed.",
                    operationName, GetType().Name));

        }

        /// <summary>
        /// IsBusy is set only while this object runs a configurator call, so this guards against
        /// re-entrant calls, such as calls from event handlers, while an operation is still in
        /// progress.
        /// </summary>
        private void validateNotBusy(string operationName = "")
        {
            if (IsBusy)
                throw new RulesBusyException(
                    string.Format("Operation {0} could not be performed because the rules object is busy with another operation.",
                    operationName));

        }

        /// <summary>
        /// Exceptions from InlineCalcFlagSet handlers are swallowed, so a failing subscriber cannot
        /// break the StopRulesSession that triggered the check.
        /// </summary>
        private void onInlineCalcFlagSet(EventArgs e)
        {
            var ev = InlineCalcFlagSet;
            if (ev != null)
            {
                try
                {
                    ev(this, e);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Raised only in non-batch mode; in batch mode single changes are collected and reported
        /// through onParametersChanged instead.
        /// </summary>
        private void onParameterChanged(ParameterChangedEventArgs e)
        {
            var ev = ParameterChanged;
            if (!BatchParameterChanges && ev != null)
            {
                ev(this, e);
            }
        }

        private void onParametersChanged(ParametersChangedEventArgs e)
        {
            var ev = ParametersChanged;
            if (BatchParameterChanges && ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// In batch mode, a change that arrives while no session is open is not recorded or
        /// reported. An unknown ID, or a "Parameters.Quote" parameter that was never cached, is
        /// ignored in both modes.
        /// </summary>
        private void ServerProxy_DataChange(object sender, DataChangeEventArgs e)
        {
            var param = GetPrimusParameter(e.ParameterID);

            if (param != null)
            {
                var fullName = param.Fullname;

                if (BatchParameterChanges)
                {
                    if (_rulesSessionLock == RulesSessionLock.Internal ||
                        _rulesSessionLock == RulesSessionLock.External)
                    {
                        _parametersChanged.Add(fullName);
                    }
                }
                else
                {
                    onParameterChanged(new ParameterChangedEventArgs(fullName));
                }
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for a name that is not in the cache; otherwise wraps the COM parameter in a
        /// new PrimusParameter on each call.
        /// </summary>
        public IParameter GetParameter(string fullName)
        {
            IParameter parameter = null;

            var prim = GetPrimusParameter(fullName);

            if (prim != null)
            {
                parameter = new PrimusParameter(prim);
            }

            return parameter;
        }
        /// <summary>
        /// Lookups use the cache built by populateParameters, so they return null after
        /// terminateConfigurator or before createConfigurator, whatever the library contains.
        /// </summary>
        internal BT2CONFIGINTERFACELib.IBT2Parameter GetPrimusParameter(string fullName)
        {
            BT2CONFIGINTERFACELib.IBT2Parameter primusParam = null;

            if (_primusParametersByFullName.ContainsKey(fullName))
                primusParam = _primusParametersByFullName[fullName];

            return primusParam;
        }

        internal BT2CONFIGINTERFACELib.IBT2Parameter GetPrimusParameter(int paramID)
        {
            BT2CONFIGINTERFACELib.IBT2Parameter primusParam = null;

            if (_primusParametersByID.ContainsKey(paramID))
                primusParam = _primusParametersByID[paramID];

            return primusParam;
        }
        
        /// <summary>
        /// Allowed from Created onward, so configuration hooks can read values before
        /// initialization. An unknown name returns null rather than throwing.
        /// </summary>
        public object GetParameterValue(string fullName)
        {
            validateState(RulesState.Created, RulesState.Prepared, RulesState.Initialized, System.Reflection.MethodBase.GetCurrentMethod().Name);

            var param = GetPrimusParameter(fullName);

            if (param != null)
            {
                return param.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each step runs only if the previous one left the matching state. For a new library:
        /// LibraryLoaded, then create, prepare, load, initialize. For the same library already
        /// Initialized and reusable: reset to Prepared and skip create and prepare. If it is not
        /// reusable: terminate to LibraryLoaded and rebuild. Any failure terminates the
        /// configurator and is rethrown as RulesException, so the result is true whenever the
        /// method returns.
        /// </summary>
        public bool LoadConfigurator(
            IConfiguration configuration, 
            IEnumerable<KeyValuePair<string, object>> preLoadParameterUpdates = null,
            IEnumerable<KeyValuePair<string, object>> postLoadParameterUpdates = null,
            IEnumerable<KeyValuePair<string, object>> postInitializedParameterUpdates = null)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            var operationName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            // Checked outside the try, so a busy object throws RulesBusyException directly and
            // leaves the current configurator untouched.
            validateNotBusy(operationName);

            try
            {
                validateInitialized(operationName);

                loadLibrary(configuration);

                if (State == RulesState.Initialized)
                {
                    if (configuration.IsConfiguratorReusable(this))
                        resetConfigurator();
                    else
                        terminateConfigurator();
                }

                if (State == RulesState.LibraryLoaded)
                {
                    createConfigurator(configuration);
                }

                if (State == RulesState.Created)
                {
                    configuration.DoCreatedActions(this);
                    prepareConfigurator();
                }

                if (State == RulesState.Prepared)
                {
                    // The order matters: pre-load updates apply while Prepared, so PreloadValue is
                    // accepted. The configuration then loads itself and applies post-load updates,
                    // all before initialization.
                    configuration.DoPreparedActions(this, preLoadParameterUpdates);
                    configuration.Load(this);
                    configuration.DoLoadedActions(this, postLoadParameterUpdates);
                    initializeConfigurator(configuration);
                }

                if (State == RulesState.Initialized)
                    configuration.DoInitializedActions(this, postInitializedParameterUpdates);
            }
            catch (Exception ex)
            {
                terminateConfigurator();
                throwRulesException(ex, operationName);
            }

            return true;
        }
        
        public bool ParameterExists(string fullName)
        {
            var exists = GetPrimusParameter(fullName) != null;

            return exists;
        }

        /// <summary>
        /// _isBusy is set before the state check, so concurrent calls are rejected during Save. The
        /// finally block clears it whether validation or saving throws.
        /// </summary>
        public void PersistConfiguration(IConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            var operationName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            validateNotBusy(operationName);

            try
            {
                _isBusy = true;

                validateState(RulesState.Initialized, operationName);

                configuration.Save(this);
            }
            finally
            {
                _isBusy = false;
            }
        }

        /// <summary>
        /// Accepted only in Created or Prepared, before initialization. The value is passed twice
        /// to LoadValue through dynamic dispatch, and unknown names are ignored without error.
        /// </summary>
        public void PreloadValue(string fullName, object value)
        {
            validateState(RulesState.Created, RulesState.Prepared, System.Reflection.MethodBase.GetCurrentMethod().Name);

            try
            {
                var param = GetPrimusParameter(fullName);

                if (param != null)
                {
                    dynamic dynParam = param;
                    dynParam.LoadValue(value, value);
                }
            }
            catch(Exception ex)
            {
                throw new RulesException(
                    string.Format("Error setting parameter value. \n" +
                                  "Parameter = {0} \n" +
                                  "Value = {1} \n" +
                                  "Error message = {2}", 
                                  fullName, value, ex.Source + ": " + ex.Message), ex);
            }
        }

        /// <summary>
        /// An empty or null sequence returns after the state check. Updates apply in order; the
        /// first failure throws and leaves earlier updates applied.
        /// </summary>
        public void PreloadValue(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            validateState(RulesState.Created, RulesState.Prepared, System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (parameters == null || parameters.Count() == 0)
                return;

            foreach (var kvp in parameters)
            {
                try
                {
                    var param = GetPrimusParameter(kvp.Key);

                    if (param != null)
                    {
                        dynamic dynParam = param;
                        dynParam.LoadValue(kvp.Value, kvp.Value);
                    }
                }
                catch (Exception ex)
                {
                    throw new RulesException(
                        string.Format("Error setting parameter value. \n" +
                                      "Parameter = {0} \n" +
                                      "Value = {1} \n" +
                                      "Error message = {2}",
                                      kvp.Key, kvp.Value, ex.Source + ": " + ex.Message), ex);
                }
            }

        }

        /// <summary>
        /// Requires Initialized and not busy. The write and the cascade toggle happen inside an
        /// internal session, so in batch mode the resulting changes raise one ParametersChanged
        /// when the finally block stops the session, unless an external session is open.
        /// </summary>
        public void SetValue(string fullName, object value)
        {
            var operationName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            validateNotBusy(operationName);
            validateState(RulesState.Initialized, operationName);

            var internalSession = true;
            StartRulesSession(internalSession);

            try
            {
                _isBusy = true;

                var param = GetPrimusParameter(fullName);

                if (param != null)
                {
                    param.Value = value;

                    rulesCascadeComplete();
                }
            }
            catch (Exception ex)
            {
                throw new RulesException(
                    string.Format("Error setting parameter value. \n" +
                                  "Parameter = {0} \n" +
                                  "Value = {1} \n" +
                                  "Error message = {2}",
                                  fullName, value, ex.Source + ": " + ex.Message), ex);
            }
            finally
            {
                _isBusy = false;

                StopRulesSession(internalSession);
            }
        }

        /// <summary>
        /// The cascade toggle follows each individual write rather than the whole batch. If one
        /// write fails, earlier values stay set, the internal session is stopped to report them,
        /// and a RulesException naming the failing key is thrown.
        /// </summary>
        public void SetValue(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var operationName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            validateNotBusy(operationName);
            validateState(RulesState.Initialized, operationName);

            if (parameters == null || parameters.Count() == 0)
                return;

            var internalSession = true;
            StartRulesSession(internalSession);

            foreach (var kvp in parameters)
            {
                try
                {
                    _isBusy = true;

                    var param = GetPrimusParameter(kvp.Key);

                    if (param != null)
                    {
                        param.Value = kvp.Value;

                        rulesCascadeComplete();
                    }
                }
                catch (Exception ex)
                {
                    StopRulesSession(internalSession);

                    throw new RulesException(
                        string.Format("Error setting parameter value. \n" +
                                      "Parameter = {0} \n" +
                                      "Value = {1} \n" +
                                      "Error message = {2}",
                                      kvp.Key, kvp.Value, ex.Source + ": " + ex.Message), ex);
                }
                finally
                {
                    _isBusy = false;
                }
            }

            StopRulesSession(internalSession);
        }

        /// <summary>
        /// Opens an external session so several SetValue calls are reported as one
        /// ParametersChanged. If a session is already open, this call does nothing.
        /// </summary>
        public void StartRulesSession()
        {
            validateState(RulesState.Initialized, System.Reflection.MethodBase.GetCurrentMethod().Name);

            var internalSession = false;
            StartRulesSession(internalSession);
        }

        /// <summary>
        /// Closes the session only if it was opened externally; this raises the collected
        /// ParametersChanged event and runs the inline calculation flag check.
        /// </summary>
        public void StopRulesSession()
        {
            validateState(RulesState.Initialized, System.Reflection.MethodBase.GetCurrentMethod().Name);

            var internalSession = false;
            StopRulesSession(internalSession);
        }

        /// <summary>
        /// Releases the configurator and parameters but keeps the library loaded, so the state
        /// becomes LibraryLoaded and a later LoadConfigurator with the same file skips reloading
        /// it.
        /// </summary>
        public void UnloadConfigurator()
        {
            validateInitialized(System.Reflection.MethodBase.GetCurrentMethod().Name);
            terminateConfigurator();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Can change at runtime. Switching to false while a session holds pending changes means
        /// StopRulesSession will not raise ParametersChanged for them.
        /// </summary>
        public bool BatchParameterChanges
        {
            get { return _batchParameterChanges; }
            set { _batchParameterChanges = value; }
        }

        internal BT2CONFIGINTERFACELib.IBT2Configurator Configurator
        {
            get { return _configurator; }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
        }

        /// <summary>
        /// False after a reset even though the configurator still exists, because resetConfigurator
        /// clears the session ID until initialization runs again.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return (State == RulesState.Initialized &&
                        LoadedSessionID.Length > 0);
            }
        }

        public string LoadedSessionID
        {
            get { return _loadedSessionID; }
        }

        public RulesState State
        {
            get { return _state; }
        }

        #endregion
    }

}
