/*
 * Wraps a tag whose configuration is driven by a pooled rules engine instance. It keeps a per-tag
 * dictionary of parameters and can bind to an IPrimusRules instance taken from the repository
 * pool, loading that instance from the tag's XML DOM. Unbinding can write the rules values back
 * into the DOM. While bound, change notifications from the rules refresh matching parameters, and
 * an inline-calc flag triggers CalculateInline; while unbound, parameter values are written to the
 * DOM directly. UpdateDOM and updateDOMFromProperties mirror the built-in tag properties into both
 * TAG child elements and Product attributes. Refresh replaces the DOM after running any tag
 * version-update hooks, and the configuration and performance validity parameters combine into the
 * unit Valid parameter.
 */
using Telvovel.XBF.Calc;
using Telvovel.XBF.Communication;
using Telvovel.XBF.Rules;
using Telvovel.XBF.Settings;
using Telvovel.XBF.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Telvovel.XBF.Data
{
    /// <summary>
    /// Owns its parameters and its rules configuration object, and disposes both in Dispose, which
    /// also unbinds any rules instance without saving.
    /// </summary>
    public class RulesTag : Tag
    {
        #region Parameter Aliases
        /// <summary>
        /// Short aliases handed to BuilderInfo.GetParamFullName to find the full names of the
        /// well-known parameters; when a builder does not map an alias, the matching field stays
        /// null and the property falls back to a DOM value or a default.
        /// </summary>
        private const string ParamAlias_ConfigurationValid = "ConfigurationValid";
        private const string ParamAlias_PartNumber = "PartNumber";
        private const string ParamAlias_PerformanceValid = "PerformanceValid";
        private const string ParamAlias_Quantity = "Quantity";
        /// <summary>
        /// TagName, PartNumber and Valid also serve as Product attribute names in
        /// updateDOMFromProperties, so renaming one of them changes the attribute written to the
        /// DOM.
        /// </summary>
        private const string ParamAlias_TagName = "TagName";
        private const string ParamAlias_UnitValid = "Valid";
        #endregion Parameter Aliases

        #region Fields
        /// <summary>
        /// Currently bound rules instance, or null when unbound; IsRulesBound tests only this
        /// field, which is set by BindRules and cleared by UnbindRules, by a failed load and by
        /// Dispose.
        /// </summary>
        private IPrimusRules _rules;
        /// <summary>
        /// Created lazily over the DOM root by getTagXMLRulesConfiguration and shared by loading
        /// and persisting; Refresh disposes and drops it so it is rebuilt over the new DOM.
        /// </summary>
        private TagXMLXBuilderConfiguration _tagXMLRulesConfiguration;
        /// <summary>
        /// Lookups throughout the class use the parameter full name, while AddParameter inserts
        /// each new entry under the parameter's Key property.
        /// </summary>
        private Dictionary<string, IParameter> _parameters = new Dictionary<string, IParameter>();
        /// <summary>
        /// Lazy cache filled on first access of BuilderInfo from the repository by PDSG.
        /// </summary>
        private BuilderInfo _builderInfo;
        /// <summary>
        /// These six fields are resolved once in the constructor and stay null for aliases the
        /// builder does not map.
        /// </summary>
        private IParameter _configValidParam;
        private IParameter _partNumberParam;
        private IParameter _perfValidParam;
        private IParameter _quantityParam;
        private IParameter _tagNameParam;
        private IParameter _unitValidParam;
        private bool _isRulesValidationRequired;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// The base constructor runs first, so PDSG and Repository are available when BuilderInfo
        /// is first touched here. Only the configuration and performance validity parameters are
        /// subscribed, so that their changes surface as ConfigurationValidChanged and
        /// PerformanceValidChanged; Dispose removes the same two handlers.
        /// </summary>
        public RulesTag(IProject project, XElement tagElement)
            : base(project, tagElement)
        {
            // Touching BuilderInfo here throws ArgumentOutOfRangeException for an unregistered
            // PDSG, so construction fails rather than producing a tag without parameters.
            AddParameter(BuilderInfo.GetPropertyParamMappings().Values);

            // An alias resolves to a field only if its full name was among the property mappings
            // just added, because the lookup uses Parameters rather than AddParameter.
            var paramName = BuilderInfo.GetParamFullName(ParamAlias_ConfigurationValid);
            if (Parameters.ContainsKey(paramName))
            {
                _configValidParam = Parameters[paramName];
            }

            paramName = BuilderInfo.GetParamFullName(ParamAlias_PerformanceValid);
            if (Parameters.ContainsKey(paramName))
            {
                _perfValidParam = Parameters[paramName];
            }

            paramName = BuilderInfo.GetParamFullName(ParamAlias_PartNumber);
            if (Parameters.ContainsKey(paramName))
            {
                _partNumberParam = Parameters[paramName];
            }

            paramName = BuilderInfo.GetParamFullName(ParamAlias_Quantity);
            if (Parameters.ContainsKey(paramName))
            {
                _quantityParam = Parameters[paramName];
            }

            paramName = BuilderInfo.GetParamFullName(ParamAlias_TagName);
            if (Parameters.ContainsKey(paramName))
            {
                _tagNameParam = Parameters[paramName];
            }

            paramName = BuilderInfo.GetParamFullName(ParamAlias_UnitValid);
            if (Parameters.ContainsKey(paramName))
            {
                _unitValidParam = Parameters[paramName];
            }

            // A null check is needed because a builder may not define the validity parameters, in
            // which case the properties report Valid.
            if (_configValidParam != null)
            {
                _configValidParam.ParameterChanged += Parameters_ParameterChanged;
            }

            if (_perfValidParam != null)
            {
                _perfValidParam.ParameterChanged += Parameters_ParameterChanged;
            }
        }
        #endregion Constructor

        #region Dispose
        /// <summary>
        /// Unbinding here passes false for calculations and for saving, so rules values that were
        /// never persisted to the DOM are dropped. Handlers are then detached and every parameter
        /// and the configuration are disposed. References are cleared on both the disposing and the
        /// finalizing path. base.Dispose runs in finally, even if one of the earlier steps throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        bool runCalculations = false;
                        bool saveRulesXML = false;
                        bool saveRulesState = false;
                        // Unbinding must come before the parameters are disposed, because
                        // UnbindRules still reads ConfigurationValid and PerformanceValid through
                        // them.
                        UnbindRules(runCalculations, saveRulesXML, saveRulesState);

                        if (_configValidParam != null)
                        {
                            _configValidParam.ParameterChanged -= Parameters_ParameterChanged;
                        }

                        if (_perfValidParam != null)
                        {
                            _perfValidParam.ParameterChanged -= Parameters_ParameterChanged;
                        }

                        // Parameters are created by this tag through AddParameter and are disposed
                        // with it.
                        foreach (IParameter parameter in Parameters.Values)
                        {
                            parameter.Dispose();
                        }

                        if (_tagXMLRulesConfiguration != null)
                        {
                            _tagXMLRulesConfiguration.Dispose();
                        }
                    }

                    _configValidParam = null;
                    _perfValidParam = null;
                    _partNumberParam = null;
                    _quantityParam = null;
                    _tagNameParam = null;
                    _unitValidParam = null;
                    // After this point Parameters returns null, so any later member that reads it
                    // throws.
                    _parameters = null;
                    _rules = null;
                    _tagXMLRulesConfiguration = null;
                    _builderInfo = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion Dispose

        #region Properties
        /// <summary>
        /// When the repository has no builder for PDSG, the exception is thrown and the cache stays
        /// null, so the next access tries the lookup again.
        /// </summary>
        internal BuilderInfo BuilderInfo
        {
            get
            {
                if (_builderInfo == null)
                {
                    _builderInfo = this.Repository.Info.Builders[PDSG];

                    if (_builderInfo == null)
                    {
                        throw new ArgumentOutOfRangeException("pdsg", "No Builder Information found for " + PDSG);
                    }
                }

                return _builderInfo;
            }
        }

        /// <summary>
        /// Reads the enum straight from the parameter value, and reports Valid when the builder has
        /// no such parameter. The setter does nothing when the parameter is missing or already
        /// holds the value.
        /// </summary>
        public override TagValidity ConfigurationValid
        {
            get
            {
                if (_configValidParam != null)
                {
                    return (TagValidity)_configValidParam.Value;
                }

                return TagValidity.Valid;
            }

            internal set
            {
                if (_configValidParam != null &&
                    (TagValidity)_configValidParam.Value != value)
                {
                    _configValidParam.Value = value;

                    // Unbound example: setting Invalid while the performance validity is Valid
                    // first sets PerformanceValid to Unknown, and that setter recomputes the unit
                    // validity to false. Then updateValidityParameter runs again here and gives
                    // the same result.
                    if (!IsRulesBound)
                    {
                        if ((TagValidity)_configValidParam.Value != TagValidity.Valid)
                        {
                            PerformanceValid = TagValidity.Unknown;
                        }
                    }

                    // While bound, updateValidityParameter returns at once, so the unit Valid
                    // parameter is not recomputed from this setter.
                    updateValidityParameter();
                }
            }
        }

        /// <summary>
        /// Combines the base dirty state with each rules parameter's own IsDirty flag; Clean clears
        /// those flags before calling base.Clean.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return base.IsDirty ||
                    Parameters.Values.Any(p => p is RulesTagPrimusParameter && ((RulesTagPrimusParameter)p).IsDirty);
            }
        }

        /// <summary>
        /// Several DOM-writing methods, such as UpdateDOM and updateDOMFromProperties, return
        /// without effect until the DOM has loaded.
        /// </summary>
        public override bool IsInitialized
        {
            get { return base.IsInitialized && DOM.IsLoaded; }
        }

        public override bool IsRulesBound
        {
            get { return Rules != null; }
        }

        /// <summary>
        /// Returns false while bound. Unbound, validation is needed when any of three holds: the
        /// DOM flags it, configuration validity is Unknown, or any rules-dirty parameter affects
        /// configuration. The session validity, part number and quantity parameters are created
        /// with affectsConfiguration false.
        /// </summary>
        public bool IsRulesValidationRequired
        {
            get
            {
                if (IsRulesBound) return false;

                return TagDOM.IsRulesValidationRequired ||
                    ConfigurationValid == TagValidity.Unknown ||
                    getRulesDirtyRulesParameters().Any(p => p.AffectsConfiguration);
            }
        }

        public override DateTime LastModified
        {
            get { return base.LastModified; }
            protected set { base.LastModified = value; }
        }

        public override string Name
        {
            get { return base.Name; }
            // Storing the name first matters because updateDOMFromProperties reads Name when it
            // writes TAG/TagName and the Product TagName attribute.
            set
            {
                // Forward the set to the base class to set the internal _name field.
                base.Name = value;

                updateDOMFromProperties();
                // The config transforms end by calling clearCachedProperties, which empties the
                // base _name field just stored.
                updateDOMFromConfigXMLTransforms();

                // When the builder maps the TagName alias, the parameter receives the same value,
                // which the rules then see if bound.
                if (_tagNameParam != null)
                {
                    _tagNameParam.Value = value;
                }
            }
        }

        public Dictionary<string, IParameter> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Comes from the part-number parameter when one exists, otherwise from ./TAG/PartNumber in
        /// the DOM. updateDOMFromProperties writes the value back to that element, so without a
        /// parameter that round trip leaves it unchanged.
        /// </summary>
        public override string PartNumber
        {
            get
            {
                if (_partNumberParam != null)
                {
                    return _partNumberParam.GetValueAsString();
                }

                return DOM.RootElement.GetElementValueAsString("./TAG/PartNumber");
            }
        }

        /// <summary>
        /// Same pattern as ConfigurationValid without the dependent reset: the setter writes only a
        /// changed value, then recomputes the unit validity while unbound.
        /// </summary>
        public override TagValidity PerformanceValid
        {
            get
            {
                if (_perfValidParam != null)
                {
                    return (TagValidity)_perfValidParam.Value;
                }

                return TagValidity.Valid;
            }

            internal set
            {
                if (_perfValidParam != null &&
                    (TagValidity)_perfValidParam.Value != value)
                {
                    _perfValidParam.Value = value;
                    updateValidityParameter();
                }
            }
        }

        /// <summary>
        /// Falls back to ./TAG/Quantity in the DOM when the builder has no quantity parameter.
        /// </summary>
        public int Quantity
        {
            get
            {
                if (_quantityParam != null)
                {
                    return _quantityParam.GetValueAsInt();
                }

                return DOM.RootElement.GetElementValueAsInt("./TAG/Quantity");
            }
        }

        /// <summary>
        /// With a unit-validity parameter, this value is whatever updateValidityParameter or the
        /// rules last set; without one, the base validity is used.
        /// </summary>
        public override bool Valid
        {
            get
            {
                if (_unitValidParam != null)
                {
                    return _unitValidParam.GetValueAsBool();
                }

                return base.Valid;
            }
        }

        internal IPrimusRules Rules
        {
            get { return _rules; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Adds or gets the existing parameter for this Tag with the specified full name.
        /// </summary>
        /// <param name="fullName">The parameter's full name.</param>
        /// <returns>An existing or new IParameter instance with the specified fullName.</returns>
        public IParameter AddParameter(string fullName)
        {
            // An existing entry is returned as it stands, so its affects flags are never
            // recomputed.
            if (Parameters.ContainsKey(fullName))
            {
                return Parameters[fullName];
            }

            // The session validity, part number and quantity parameters are created as affecting
            // neither configuration nor performance; every other name affects both.
            bool affectsConfiguration = false;
            bool affectsPerformance = false;

            switch (fullName)
            {
                case "Parameters.Public.Session.ConfigurationValid":
                case "Parameters.Public.Session.PerformanceValid":
                case "Parameters.Public.Session.ValidBaseUnit":
                case "Parameters.Public.ctlConfigure.lblPartNumber":
                case "Parameters.Public.ctlConfigure.uncQuantity":
                    affectsConfiguration = false;
                    affectsPerformance = false;
                    break;
                default:
                    affectsConfiguration = true;
                    affectsPerformance = true;
                    break;
            }

            // The new parameter is stored under its own Key, and a name never seen before always
            // produces a new instance here.
            IParameter parameter = new RulesTagPrimusParameter(this, fullName, affectsConfiguration, affectsPerformance);
            if (parameter != null)
            {
                Parameters.Add(parameter.Key, parameter);
            }

            return parameter;
        }

        /// <summary>
        /// Adds or gets the existing parameters for this Tag with the specified full names.
        /// </summary>
        /// <param name="paramFullNames">Collection of parameter's full names.</param>
        /// <returns>An enumerable sequence of existing or new IParameter instances.</returns>
        public IEnumerable<IParameter> AddParameter(IEnumerable<string> paramFullNames)
        {
            // Names are processed in input order, and each goes through the single-name overload,
            // so existing parameters are reused.
            List<IParameter> parameters = new List<IParameter>();

            foreach (string fullName in paramFullNames)
            {
                IParameter parameter = AddParameter(fullName);
                if (parameter != null)
                {
                    parameters.Add(parameter);
                }
            }

            return parameters;
        }

        /// <summary>
        /// Acquires an instance from the repository rules pool. If none is available, the exception
        /// message is shown and the tag stays unbound, so callers must check IsRulesBound
        /// afterwards rather than rely on an exception.
        /// </summary>
        public void BindRules()
        {
            if (IsRulesBound) return;

            IPrimusRules rules = null;

            try
            {
                rules = Repository.RulesPool.Acquire();
            }
            catch (RulesInstanceUnavailableException ex)
            {
                Error.ShowMessage(ex.Message, string.Empty);
            }

            if (rules != null)
            {
                BindRules(rules);
            }
        }

        /// <summary>
        /// Binding follows a fixed order. Properties and config transforms are pushed into the DOM
        /// first. Then DOM-dirty parameter values are captured, any other tag holding this pooled
        /// instance is unbound, handlers are attached and the configurator is loaded from the DOM.
        /// Finally the captured values are reapplied on top and RulesBound is raised. The method
        /// throws for a null or uninitialized instance and does nothing when already bound.
        /// </summary>
        internal void BindRules(IPrimusRules rules)
        {
            if (IsRulesBound) return;

            if (rules == null)
            {
                throw new ArgumentNullException("rules");
            }
            if (!rules.IsInitialized)
            {
                throw new ArgumentException("rules object is not initialized");
            }

            // The DOM must carry the current ID, name, session and version before loading, because
            // loadRulesFromTag builds the configurator from the DOM root.
            updateDOMFromProperties();
            updateDOMFromConfigXMLTransforms();

            // Only the LoadFromXML branch is taken, so only DOM-dirty parameters are captured.
            TagLoadMethod loadMethod = TagLoadMethod.LoadFromXML;

            IDictionary<string, object> valuesToSet = null;
            switch (loadMethod)
            {
                case TagLoadMethod.LoadFromXML:
                    // The values are captured before loadRulesFromTag and passed to rules.SetValue
                    // after it, so values set on parameters while unbound reach the rules on top
                    // of what the load read from the DOM. ToDictionary throws if two dirty
                    // parameters share a FullName.
                    valuesToSet = getDOMDirtyRulesParameters()
                        .ToDictionary<RulesTagPrimusParameter, string, object>(p => p.FullName, p => p.Value);
                    break;
                case TagLoadMethod.LoadFromStream:
                    valuesToSet = getRulesStateDirtyRulesParameters()
                        .ToDictionary<RulesTagPrimusParameter, string, object>(p => p.FullName, p => p.Value);
                    break;
                default:
                    valuesToSet = null;
                    break;
            }

            if (rules.IsLoaded)
            {
                // LoadedSessionID identifies the tag whose session the pooled instance currently
                // holds. That tag is unbound with calculations and saving turned on, so its work
                // goes into its own DOM before this tag takes the instance. If it is this same
                // tag, UnbindRules returns at once, because this tag is not yet bound.
                ITag tag = Repository.GetTag(rules.LoadedSessionID);
                if (tag != null && tag is RulesTag)
                {
                    // Unbind the other rules from this tag so that the rules instance can be rebound to this tag.
                    RulesTag rt = (RulesTag)tag;
                    bool runCalculations = true;
                    bool saveRulesXML = true;
                    bool saveRulesState = true;
                    rt.UnbindRules(runCalculations, saveRulesXML, saveRulesState);
                }
            }

            // Handlers are attached before loading, and IsRulesBound is already true, so
            // notifications raised during the load reach Rules_ParametersChanged and
            // CalculateInline.
            _rules = rules;
            Rules.ParametersChanged += Rules_ParametersChanged;
            Rules.InlineCalcFlagSet += Rules_InlineCalcFlagSet;

            try
            {
                // If loading fails, the handlers are removed and _rules is reset so the tag is
                // left unbound, and the original exception is rethrown.
                loadRulesFromTag(loadMethod);
            }
            catch
            {
                // A failed load leaves the tag unbound, with no handlers on the rules instance.
                Rules.ParametersChanged -= Rules_ParametersChanged;
                Rules.InlineCalcFlagSet -= Rules_InlineCalcFlagSet;
                _rules = null;
                throw;
            }

            // Set dirty values from parameters.
            rules.SetValue(valuesToSet);
            // The flag is cleared because the bound rules now validate live;
            // IsRulesValidationRequired returns false while bound in any case.
            _isRulesValidationRequired = false;

            OnRulesBound(new TagEventArgs(this));
        }

        /// <summary>
        /// Writes current values into the DOM without SapData regeneration, then acquires the
        /// builder's inline calculation from the pool and runs it against the DOM root. On success,
        /// the returned name/value pairs go through UpdateParameters. Missing parameters are
        /// created there, and any value still without a parameter is offered to the rules directly.
        /// Throws MissingCalculationException when the pool returns nothing.
        /// </summary>
        public void CalculateInline()
        {
            UpdateDOM(updateRulesState: false, updateSapXML: false);

            Calculation calc = Repository.CalcsPool.Acquire(this.PDSG, CalculationType.Inline);
            if (calc == null)
            {
                throw new MissingCalculationException(
                    string.Format("Unable to find {0} Calculations for Builder {1}",
                    CalculationType.Inline.ToString(), this.PDSG));
            }

            InlineCalculation inlineCalc = null;
            if (calc is InlineCalculation)
            {
                inlineCalc = calc as InlineCalculation;
            }

            IEnumerable<KeyValuePair<string, object>> updatedParameterValues = null;
            // Execute fills updatedParameterValues through the ref argument, and those values are
            // applied only when it returns true.
            if (inlineCalc.Execute(this.TagDOM.RootElement, ref updatedParameterValues, showMessages: false))
            {
                bool createParamsIfMissing = true;
                bool updateRulesForMissingParams = true;
                UpdateParameters(updatedParameterValues, createParamsIfMissing, updateRulesForMissingParams);
            }
        }

        /// <summary>
        /// Returns at once unless configuration validity is Valid, leaving PerformanceValid
        /// unchanged. The DOM is updated first because the calculation reads TagDOM's root. A true
        /// result applies the builder's post-calculation transforms and then marks performance
        /// Valid; a false result marks it Invalid.
        /// </summary>
        public void CalculatePerformance()
        {
            if (ConfigurationValid != TagValidity.Valid)
            {
                return;
            }

            UpdateDOM(updateRulesState: false, updateSapXML: false);

            Calculation calc = Repository.CalcsPool.Acquire(this.PDSG, CalculationType.Performance);
            if (calc == null)
            {
                throw new MissingCalculationException(
                    string.Format("Unable to find {0} Calculations for Builder {1}",
                    CalculationType.Performance.ToString(), this.PDSG));
            }

            if (calc.Execute(this.TagDOM.RootElement))
            {
                // The performance CalcInfo is looked up by the enum's string name, the same key
                // format used for CalculationType in the exception text above.
                CalcInfo perfCalcInfo = BuilderInfo.Calculations[CalculationType.Performance.ToString()];
                IEnumerable<ITagTransform> postCalcTransforms = perfCalcInfo.PostCalcTagTransforms;

                if (postCalcTransforms != null)
                {
                    bool throwOnSourceNotFound = false;
                    bool throwOnTargetNotFound = false;
                    // Missing sources and targets are ignored so a partial post-calculation
                    // transform set does not stop performance from being marked Valid.
                    Transform(postCalcTransforms, throwOnSourceNotFound, throwOnTargetNotFound);
                }

                PerformanceValid = TagValidity.Valid;
            }
            else
            {
                PerformanceValid = TagValidity.Invalid;
            }
        }

        /// <summary>
        /// Clears only each rules parameter's IsDirty flag, leaving IsDOMDirty and IsRulesDirty as
        /// they are, before the base class clears its own state.
        /// </summary>
        internal override void Clean()
        {
            // Clean runtime properties.
            IEnumerable<RulesTagPrimusParameter> rulesParameters = Parameters.Values
                .Where(p => p is RulesTagPrimusParameter)
                .Select(p => p as RulesTagPrimusParameter)
                .Where(p => p.IsDirty);
            foreach (RulesTagPrimusParameter rulesParameter in rulesParameters)
            {
                rulesParameter.IsDirty = false;
            }

            base.Clean();
        }

        /// <summary>
        /// Unlike AddParameter it never creates an entry; UpdateParameters relies on its null
        /// result to divert unknown names when createParamsIfMissing is false.
        /// </summary>
        public IParameter GetParameter(string fullName)
        {
            if (Parameters.ContainsKey(fullName))
            {
                return Parameters[fullName];
            }

            return null;
        }

        /// <summary>
        /// Attempts to select the PM node associated with this tag and raise the tag menu items in the client MIRENO software.
        /// </summary>
        public void OpenInDetailedView()
        {
            // The tag is saved before the selection request so the node selected by ID reflects
            // the saved tag, and the request is sent with async false.
            this.Save();

            bool async = false;

            XBFProxy.SelectMIRENONode(MIRENONodeType.RulesUnit, PDSG, Project.ID, ID, async);
        }

        /// <summary>
        /// Replaces the tag's DOM with new XML. Any bound rules are dropped without saving, and the
        /// configuration built over the old DOM root is disposed. The XML passes through the
        /// version-update hooks before base.Refresh loads it. Afterwards cached properties are
        /// cleared, properties and transforms are written back, every rules parameter re-reads its
        /// value from the DOM, the validation flag is copied from the DOM and Refreshed is raised.
        /// </summary>
        public override void Refresh(XElement tag)
        {
            if (IsRulesBound)
            {
                bool runCalculations = false;
                bool saveRulesXML = false;
                bool saveRulesState = false;
                UnbindRules(runCalculations, saveRulesXML, saveRulesState);
            }

            if (_tagXMLRulesConfiguration != null)
            {
                _tagXMLRulesConfiguration.Dispose();
                _tagXMLRulesConfiguration = null;
            }

            try
            {
                // tag is reassigned only on success, so after a TagUpdateException base.Refresh
                // gets the passed element, which may already carry version edits that
                // PerformTagVersionUpdate made in place before failing.
                tag = PerformTagVersionUpdate(tag);
            }
            catch (TagUpdateException ex)
            {
                Error.ShowMessage(ex, "Error performing Tag Version Update");
            }

            base.Refresh(tag);

            clearCachedProperties();

            // _isDirty is cleared before the properties are written back, so it ends up true only
            // if the reloaded DOM disagrees with a property value.
            _isDirty = false;
            updateDOMFromProperties();
            updateDOMFromConfigXMLTransforms();

            // Refresh the DOM Values of the PrimusParameters
            foreach (RulesTagPrimusParameter parameter in getRulesParameters())
            {
                // Parameters re-read from the new DOM only after properties and transforms have
                // been applied, so they see the transformed values.
                parameter.RefreshFromDOM();
            }

            _isRulesValidationRequired = TagDOM.IsRulesValidationRequired;

            OnRefreshed(new TagEventArgs(this));
        }

        internal override bool SaveToMIRENO()
        {
            // Sends the DOM's TagsElement under the project name and PDSG, and returns whatever
            // SetTags reports.
            return XBFProxy.SetTags(this.Project.Name, PDSG, TagDOM.TagsElement);
        } 
        #endregion Methods

        #region Tag Operations
        /// <summary>
        /// Applies each transform in order with the same throw flags. Cached properties are cleared
        /// only when at least one transform was given, so the next read of ID, Name and the rest is
        /// not served from values a transform may have rewritten.
        /// </summary>
        public void Transform(
            IEnumerable<ITagTransform> transforms, 
            bool throwOnSourceNotFound = false, 
            bool throwOnTargetNotFound = false)
        {
            foreach (ITagTransform transform in transforms)
            {
                Transform(transform, throwOnSourceNotFound, throwOnTargetNotFound);
            }

            if (transforms.Count() > 0)
            {
                clearCachedProperties();
            }
        }

        /// <summary>
        /// The value is resolved in three steps. The transform's own SourceValue is tried first.
        /// Next comes the parameter named by Source.ParamFullName, created if absent. Last is the
        /// DOM location read through Source.GetValue. A source that cannot be found ends the method
        /// silently unless throwOnSourceNotFound is set. Each target with a parameter name receives
        /// the value through that parameter; every other target is written straight into the DOM.
        /// </summary>
        public void Transform(
            ITagTransform transform, 
            bool throwOnSourceNotFound = false, 
            bool throwOnTargetNotFound = false)
        {
            dynamic value = null;
            if (transform.Source != null)
            {
                value = transform.SourceValue;
            }

            // Try to get the value from the parameter if it is not null and there is a defined parameter full name.
            if (value == null && transform.Source.ParamFullName.Length > 0)
            {
                IParameter sourceParam = null;

                try
                {
                    // AddParameter creates the parameter when missing, so naming a parameter in a
                    // transform source registers it on the tag.
                    sourceParam = AddParameter(transform.Source.ParamFullName);
                }
                catch (KeyNotFoundException ex)
                {
                    if (throwOnSourceNotFound)
                    {
                        throw new ElementNotFoundTagException(transform.Source.ParamFullName, ex.Message, ex);
                    }
                    else
                    {
                        return;
                    }
                }

                value = sourceParam.Value;
            }

            // Try to get the value from the tag's DOM if it is still not found.
            if (value == null)
            {
                try
                {
                    value = transform.Source.GetValue(this.TagDOM);
                }
                catch (ElementNotFoundTagException ex)
                {
                    if (throwOnSourceNotFound)
                    {
                        throw ex;
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // Set the value to the DOM then update any Targets that are RulesTagPrimusParameters.
            foreach (ITagLocation target in transform.Targets)
            {
                bool parameterFound = false;
                // A target with a parameter name counts as handled even when creating its
                // parameter raised KeyNotFoundException with throwing off. Such a target is
                // skipped rather than written to the DOM.
                if (target.ParamFullName.Length > 0)
                {
                    IParameter targetParam = null;
                    try
                    {
                        targetParam = AddParameter(target.ParamFullName);
                    }
                    catch (KeyNotFoundException ex)
                    {
                        if (throwOnTargetNotFound)
                        {
                            throw new ElementNotFoundTagException(target.ParamFullName, ex.Message, ex);
                        }
                    }

                    if (targetParam != null)
                    {
                        // Setting the parameter, rather than the DOM, lets the value reach the
                        // rules while bound, and the DOM later through UpdateDOM.
                        targetParam.Value = value;
                    }

                    parameterFound = true;
                }

                if (!parameterFound)
                {
                    try
                    {
                        // Only targets with an empty ParamFullName reach this direct DOM write,
                        // and a missing DOM element is ignored unless throwOnTargetNotFound is
                        // set.
                        target.SetValue(this.TagDOM, value);
                    }
                    catch (ElementNotFoundTagException ex)
                    {
                        if (throwOnTargetNotFound)
                        {
                            throw ex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when unbound. With runCalculations set, a valid configuration whose
        /// performance is not yet Valid is calculated before release. With saveRulesXML set, the
        /// rules are persisted into the DOM and the config transforms are re-run. RulesUnbound is
        /// raised afterwards.
        /// </summary>
        public void UnbindRules(bool runCalculations, bool saveRulesXML, bool saveRulesState)
        {
            Console.WriteLine("Begin UnbindRules");
            
            if (!IsRulesBound) return;

            if (runCalculations &&
                ConfigurationValid == TagValidity.Valid &&
                PerformanceValid != TagValidity.Valid)
            {
                // Runs while still bound, so the UpdateDOM inside CalculatePerformance takes its
                // values from the rules instance through updateDOMFromRules.
                CalculatePerformance();
            }

            // Handlers are removed before the final persist and the release, so later events from
            // the pooled instance no longer reach this tag.
            _rules.ParametersChanged -= Rules_ParametersChanged;
            _rules.InlineCalcFlagSet -= Rules_InlineCalcFlagSet;

            if (saveRulesXML)
            {
                updateDOMFromRules();
                updateDOMFromConfigXMLTransforms();
            }

            // Cleared only after persisting, because updateDOMFromRules returns early once the tag
            // is unbound.
            _rules = null;

            OnRulesUnbound(new TagEventArgs(this));
            Console.WriteLine("End UnbindRules");
        }

        /// <summary>
        /// Full update used by the base class: both flags are true, so SapData is regenerated
        /// whenever both validities are Valid.
        /// </summary>
        internal override void UpdateDOM()
        {
            bool updateRulesState = true;
            bool updateSapXML = true;
            UpdateDOM(updateRulesState, updateSapXML);
        }

        /// <summary>
        /// Passes the tag's ID, dirty state, Valid and Version to the framework, and marks it as a
        /// rules unit.
        /// </summary>
        internal override void UpdateFramework()
        {
            XBFrameworkProxy proxy = this.XBFProxy;
            bool tagIsRulesUnit = true;
            proxy.UpdateTag(this.PDSG, this.Project.Name, this.Project.ID, this.ID, this.IsDirty, this.Valid, this.Version, tagIsRulesUnit);
        }

        /// <summary>
        /// Returns at once for null or empty input. Each update sets the tag parameter of the same
        /// name, which is created only when createParamsIfMissing is set. The remaining updates go
        /// straight to the rules only when updateRulesForMissingParams is set, the tag is bound and
        /// the rules state is Initialized; otherwise they are dropped. Example with
        /// createParamsIfMissing false and keys A (known) and B (unknown): A's parameter is set and
        /// B is skipped.
        /// </summary>
        internal void UpdateParameters(
            IEnumerable<KeyValuePair<string, object>> parameterUpdates, 
            bool createParamsIfMissing = false, 
            bool updateRulesForMissingParams = false)
        {
            if (parameterUpdates == null || parameterUpdates.Count() == 0)
            {
                return;
            }

            // While bound, all sets run inside one rules session, and the finally block stops it
            // even if a set throws.
            if (IsRulesBound)
            {
                Rules.StartRulesSession();
            }

            List<KeyValuePair<string, object>> skippedUpdates = new List<KeyValuePair<string, object>>();

            try
            {
                foreach (KeyValuePair<string, object> update in parameterUpdates)
                {
                    IParameter param = null;

                    // AddParameter never returns null for a new name, so with this flag set
                    // nothing reaches skippedUpdates.
                    if (createParamsIfMissing)
                    {
                        param = AddParameter(update.Key);
                    }
                    else
                    {
                        param = GetParameter(update.Key);
                    }

                    if (param != null)
                    {
                        param.Value = update.Value;
                    }
                    else
                    {
                        skippedUpdates.Add(update);
                    }
                }

                // Update the Rules State for any paramters singleton parameters that were not found in this Tag.
                // Last chance. For Prepare_For_ST build, it may not be normal to see ElementNotFound exceptions during loading.
                if (skippedUpdates.Count > 0)
                {
                    // Updates with no matching parameter go straight to the rules, but only when
                    // requested, bound and the rules state is Initialized; otherwise they
                    // are dropped.
                    if (updateRulesForMissingParams && IsRulesBound && Rules.State == RulesState.Initialized)
                    {
                        Rules.SetValue(skippedUpdates);
                    }
                }
            }
            finally
            {
                if (IsRulesBound)
                {
                    Rules.StopRulesSession();
                }
            }
        }
        #endregion Tag Operations

        #region Static Methods
        /// <summary>
        /// Runs each of the builder's tag updates in order against the XML, bumping the stored
        /// version and calling a late-bound update method whenever the stored version compares
        /// lower than the update's version. The PDSG comes from a ProdName element anywhere under
        /// the tag, and an empty one or an unknown builder throws TagUpdateException. Each update
        /// reads the version from the current tag, which may be the XML returned by the previous
        /// update.
        /// </summary>
        public static XElement PerformTagVersionUpdate(XElement tag)
        {
            // Make sure the tag's ProdName is available so that the update information can be gathered.
            // It is found here "./TAG/ProdName"
            string pdsg = tag.GetElementValueAsString("ProdName", searchDescendants: true);
            if (pdsg.Length == 0)
            {
                throw new TagUpdateException("Unable to determine tag's PDSG.");
            }

            // Get the TagUpdateInfo for the given tag's PDSG.
            BuilderInfo builderInfo = Repository.Instance.Info.Builders[pdsg];

            if (builderInfo == null)
            {
                throw new TagUpdateException("No Builder Information found for " + pdsg);
            }

            // For each update defined for this PDSG
            foreach (TagUpdate update in builderInfo.TagUpdates)
            {
                // See if the tag needs updated by comparing its version to the update version.
                bool performUpdate = false;

                // See if we already have a TagVersion/Value element in the DOM.
                // "./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value"
                XElement tagVersionValueElement = tag.GetElement("./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value");
                // A missing version element is created holding this update's own version, so the
                // comparison below finds them equal and this first update is not run.
                if (tagVersionValueElement == null)
                {
                    // Create it by assuming that we already have a Product element in the DOM.
                    // "./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value"
                    XElement tagVersionElement = new XElement("TagVersion", new XElement("Value", update.Version));
                    tag.GetElement("./TAG/L3Rules/Project/Application/System/Product").Add(tagVersionElement);

                    // Get a reference to the newly create element.
                    tagVersionValueElement = tag.GetElement("./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value");
                }

                // Get the tag version value as a version object for comparison to the update.
                var pdsgTagVersion = new XBComponentVersion(tagVersionValueElement.Value);
                var updateVersion = new XBComponentVersion(update.Version);

                // Determine whether to perform the update.
                if (pdsgTagVersion < updateVersion)
                {
                    performUpdate = true;

                    // Update the version.
                    tagVersionValueElement.Value = update.Version;
                }

                // If we should perform the update
                if (performUpdate)
                {
                    // If the update File property is empty then load the class and call the method.
                    if (update.File.Length == 0)
                    {
                        // GetTypeFromProgID returns null when the ProgID is not registered on the
                        // machine, which is turned into a TagUpdateException here.
                        Type progType = Type.GetTypeFromProgID(update.ClassID);
                        if (progType == null)
                        {
                            throw new TagUpdateException("Unable to get type for tag update BLPI " + update.ClassID);
                        }

                        object instance = null;

                        try
                        {
                            instance = Activator.CreateInstance(progType);
                        }
                        catch (Exception ex)
                        {
                            throw new TagUpdateException("Error creating tag update BLPI object \n" + ex.Message, ex);
                        }

                        object[] args = { tag.ToString() };
                        object result = null;

                        try
                        {
                            // Late-bound call of FunctionName on the created COM object, with the
                            // tag's XML text as its single argument.
                            result = progType.InvokeMember(update.FunctionName, System.Reflection.BindingFlags.InvokeMethod, null, instance, args);
                        }
                        catch (Exception ex)
                        {
                            throw new TagUpdateException("Error calling " + update.ClassID + "." + update.FunctionName + ". \n" + ex.Message, ex);
                        }

                        if (result == null)
                        {
                            throw new TagUpdateException("No updated tag xml was returned from " + update.ClassID + "." + update.FunctionName + ".");
                        }

                        // An empty result keeps the current tag, while non-empty text must parse
                        // as XML or the update fails with TagUpdateException.
                        if (result.ToString().Length > 0)
                        {
                            XElement updatedTag = null;
                            try
                            {
                                updatedTag = XElement.Parse(result.ToString());
                            }
                            catch (Exception ex)
                            {
                                throw new TagUpdateException("Unable to load updated xml into an XElement.", ex);
                            }

                            tag = updatedTag;
                        }
                    }
                    else
                    {
                        throw new TagUpdateException("XSLT tag update not yet supported.");
                    }
                }
            }

            return tag;
        }
        #endregion Static Methods

        #region Events
        /// <summary>
        /// The two validity events are raised from Parameters_ParameterChanged when the matching
        /// parameter changes, not from the property setters themselves.
        /// </summary>
        public event EventHandler<TagEventArgs> ConfigurationValidChanged;
        public event EventHandler<TagEventArgs> PerformanceValidChanged;
        public event EventHandler<TagEventArgs> Refreshed;
        public event EventHandler<TagEventArgs> RulesBound;
        public event EventHandler<TagEventArgs> RulesUnbound;
        #endregion Events

        #region Event Handlers
        /// <summary>
        /// Raised by the bound rules instance, and handled by running the inline calculation, whose
        /// results feed back into parameters and rules through UpdateParameters.
        /// </summary>
        private void Rules_InlineCalcFlagSet(object sender, EventArgs e)
        {
            CalculateInline();
        }

        /// <summary>
        /// Matches by full name because one handler serves both subscribed parameters.
        /// </summary>
        private void Parameters_ParameterChanged(object sender, ParameterChangedEventArgs e)
        {
            if (_configValidParam != null && e.ParameterFullName == _configValidParam.FullName)
            {
                OnConfigurationValidChanged(new TagEventArgs(this));
            }
            else if (_perfValidParam != null && e.ParameterFullName == _perfValidParam.FullName)
            {
                OnPerformanceValidChanged(new TagEventArgs(this));
            }
        }

        /// <summary>
        /// Notifications arriving after unbinding are ignored. Named parameters this tag does not
        /// hold are skipped, not created, and only rules parameters re-read their value from the
        /// rules.
        /// </summary>
        private void Rules_ParametersChanged(object sender, ParametersChangedEventArgs e)
        {
            if (!IsRulesBound) return;

            foreach (string paramFullName in e.ParameterFullNames)
            {
                if (Parameters.ContainsKey(paramFullName))
                {
                    var parameter = Parameters[paramFullName];
                    if (parameter is RulesTagPrimusParameter)
                    {
                        ((RulesTagPrimusParameter)parameter).RefreshFromRules();
                    }
                }
            }
        }
        #endregion Event Handlers

        #region Private Methods
        /// <summary>
        /// Resets the base-class backing fields of ID, Name, LastModified, PDSG and Version to
        /// zero, empty or MinValue. It is called after transforms and Refresh, either of which may
        /// have rewritten the DOM values these fields hold.
        /// </summary>
        private void clearCachedProperties()
        {
            _id = 0;
            _name = string.Empty;
            _lastModified = DateTime.MinValue;
            _pdsg = string.Empty;
            _version = string.Empty;
        }

        private IEnumerable<RulesTagPrimusParameter> getDirtyRulesParameters()
        {
            return getRulesParameters().Where(p => p.IsDirty);
        }

        /// <summary>
        /// IsDOMDirty parameters follow a cycle. BindRules pushes them into the rules,
        /// updateDOMFromParameters writes them while unbound, and updateDOMFromRules clears the
        /// flag after persisting.
        /// </summary>
        private IEnumerable<RulesTagPrimusParameter> getDOMDirtyRulesParameters()
        {
            return getRulesParameters().Where(p => p.IsDOMDirty);
        }
        /// <summary>
        /// Used by IsRulesValidationRequired to check whether any pending change affects
        /// configuration.
        /// </summary>
        private IEnumerable<RulesTagPrimusParameter> getRulesDirtyRulesParameters()
        {
            return getRulesParameters().Where(p => p.IsRulesDirty);
        }

        /// <summary>
        /// Filters out parameters of any other type. The query is lazy, so each enumeration sees
        /// the dictionary as it is at that moment.
        /// </summary>
        private IEnumerable<RulesTagPrimusParameter> getRulesParameters()
        {
            var parameters = Parameters.Values
                .Where(p => p is RulesTagPrimusParameter)
                .Select(p => p as RulesTagPrimusParameter);
            return parameters;
        }

        private IEnumerable<RulesTagPrimusParameter> getRulesStateDirtyRulesParameters()
        {
            return getRulesParameters().Where(p => p.IsRulesStateDirty);
        }

        /// <summary>
        /// Built once over the current DOM root, with the SAP-data flag and user level taken from
        /// the repository. Later calls return the same object until Refresh or Dispose drops it.
        /// </summary>
        private TagXMLXBuilderConfiguration getTagXMLRulesConfiguration()
        {
            // Get the shared configuration for this Tag object or create one if it does not already exist.
            if (_tagXMLRulesConfiguration == null)
            {
                bool generateSapData = this.Repository.Info.GeneratesSAPData(PDSG);
                ECatUserLevel userLevel = Repository.XBFProxy.GetECatUserLevel();
                string user = "Telvovel";

                _tagXMLRulesConfiguration = new TagXMLXBuilderConfiguration(this.TagDOM.RootElement, generateSapData, userLevel, user);
            }

            return _tagXMLRulesConfiguration;
        }

        /// <summary>
        /// For LoadFromXML, the shared configuration is loaded together with the builder's
        /// LoadFromXML load-method entry, which is matched by name string. That entry supplies the
        /// pre-load, post-load and post-init values passed to LoadConfigurator, and without an
        /// entry all three stay null. Any other load method leaves the configuration null, which
        /// ends in a TagException. A RulesException becomes a TagLoadException, and BindRules then
        /// unbinds and rethrows it.
        /// </summary>
        private void loadRulesFromTag(TagLoadMethod loadMethod)
        {
            // The following switch statement is to give us more options in the future for grabbing different collection types.
            IEnumerable<KeyValuePair<string, object>> preLoadParamValues = null;
            IEnumerable<KeyValuePair<string, object>> postLoadParamValues = null;
            IEnumerable<KeyValuePair<string, object>> postInitParamValues = null;
            IConfiguration configuration = null;
            switch (loadMethod)
            {
                case TagLoadMethod.LoadFromXML:
                    // Get the shared configuration for this Tag object or create one if it does not already exist.
                    configuration = getTagXMLRulesConfiguration();

                    RulesInfoLoadMethod loadMethodInfo =
                        Repository.Info.Builders[PDSG].Rules.LoadMethods
                            .Where(lm => lm.Name.ToString() == TagLoadMethod.LoadFromXML.ToString()).FirstOrDefault();
                    if (loadMethodInfo != null)
                    {
                        // These projections are lazy and are enumerated only when LoadConfigurator
                        // reads them.
                        preLoadParamValues = loadMethodInfo.PreLoadValues
                            .Select(lv => new KeyValuePair<string, object>(lv.ParamFullName, lv.Value));
                        postLoadParamValues = loadMethodInfo.PostLoadValues
                            .Select(lv => new KeyValuePair<string, object>(lv.ParamFullName, lv.Value));
                        postInitParamValues = loadMethodInfo.PostInitValues
                            .Select(lv => new KeyValuePair<string, object>(lv.ParamFullName, lv.Value));
                    }
                    break;
                case TagLoadMethod.LoadFromStream:
                    break;
                case TagLoadMethod.LoadWithoutTag:
                    break;
            }

            if (configuration == null)
            {
                throw new TagException("Unable to get a Tag XML Rules Configuration.");
            }

            try
            {
                Rules.LoadConfigurator(configuration, preLoadParamValues, postLoadParamValues, postInitParamValues);
            }
            catch (RulesException ex)
            {
                throw new TagLoadException(TagLoadMethod.LoadFromXML, ex.Message);
            }
        }

        private void setRulesStateFromDOM()
        {
            if (!IsInitialized) return;

            bool writeToLog = IsRulesBound;
        }

        /// <summary>
        /// Updates the runtime DOM from all Rules values and any non-Rules values stored in Tag-level Parameter objects.
        /// </summary>
        /// <param name="updateRulesState">Should the Rules State be re-rendered from the DOM?</param>
        /// <param name="updateSapXML">Should the SAP XML be re-rendered from the DOM?</param>
        private void UpdateDOM(bool updateRulesState, bool updateSapXML)
        {
            if (!IsInitialized) return;

            if (IsRulesBound)
            {
                updateDOMFromRules();
            }
            else
            {
                updateDOMFromParameters();
            }

            updateDOMFromProperties();
            updateDOMFromConfigXMLTransforms();

            if (updateSapXML &&
                ConfigurationValid == TagValidity.Valid &&
                PerformanceValid == TagValidity.Valid)
            {
                updateDOMSapXml();
            }
        }

        /// <summary>
        /// Applies the builder's configuration XML transforms with missing sources and targets
        /// ignored. Cached properties are cleared afterwards even when the list is empty.
        /// </summary>
        private void updateDOMFromConfigXMLTransforms()
        {
            // Apply the builder's Configuration XML Tag Transforms that are defined for persistence after each LoadConfigurator call.
            foreach (ConfigXMLTagTransform transform in BuilderInfo.ConfigXmlTagTransforms)
            {
                if (transform.IsEval)
                {
                    throw new NotImplementedException("Support for 'Eval' nodes in the <PDSG>CFG.xml ProductAttribute updates is not yet supported.");
                }
                else
                {
                    bool throwOnSourceNotFound = false;
                    bool throwOnTargetNotFound = false;

                    Transform(transform, throwOnSourceNotFound, throwOnTargetNotFound);
                }
            }

            // Clear cached Tag properties since they may have just been transformed.
            clearCachedProperties();
        }

        /// <summary>
        /// Updates the runtime DOM from the Tag's DOM-dirty rules parameters.
        /// </summary>
        private void updateDOMFromParameters()
        {
            var parameters = getDOMDirtyRulesParameters();

            foreach (RulesTagPrimusParameter parameter in parameters)
            {
                parameter.UpdateDOM();
            }
        }

        /// <summary>
        /// Updates the runtime DOM's non-Rules properties from the built-in defined Tag members e.g. Name, ID, PDSG, etc.
        /// </summary>
        private void updateDOMFromProperties()
        {
            if (!IsInitialized) return;

            XElement tagElement = TagDOM.TagsElement;

            XElement productElement = tagElement.XPathSelectElement("./TAG/L3Rules/Project/Application/System/Product");
            if (productElement == null)
            {
                throw new ElementNotFoundTagException("Product");
            }

            XElement rulesElement = tagElement.XPathSelectElement("./TAG/L3Rules/Project/Application/System/Product/Rules");
            if (rulesElement == null)
            {
                throw new ElementNotFoundTagException("Rules");
            }

            XAttribute attribute = null;

            bool isDirty = false;

            int id = ID;
            // An element write counts as a change only when XBDom.SetElementValue reports success.
            if (tagElement.GetElementValueAsInt("./TAG/lTagID") != id &&
                XBDom.SetElementValue(tagElement, "./TAG/lTagID", id))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute("lTagID");
            if (attribute == null || attribute.Value != id.ToString())
            {
                productElement.SetAttributeValue("lTagID", id);
                isDirty = true;
            }

            string tagName = Name;
            if (tagElement.GetElementValueAsString("./TAG/TagName") != tagName &&
                XBDom.SetElementValue(tagElement, "./TAG/TagName", tagName))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute(ParamAlias_TagName);
            if (attribute == null || attribute.Value != tagName)
            {
                productElement.SetAttributeValue(ParamAlias_TagName, tagName);
                isDirty = true;
            }

            string partNumber = PartNumber;
            if (tagElement.GetElementValueAsString("./TAG/PartNumber") != partNumber &&
                XBDom.SetElementValue(tagElement, "./TAG/PartNumber", partNumber))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute(ParamAlias_PartNumber);
            if (attribute == null || attribute.Value != partNumber)
            {
                productElement.SetAttributeValue(ParamAlias_PartNumber, partNumber);
                isDirty = true;
            }

            DateTime lastModified = LastModified;
            if (tagElement.GetElementValueAsDateTime("./TAG/LastModified") != lastModified &&
                XBDom.SetElementValue(tagElement, "./TAG/LastModified", lastModified))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute("LastModified");
            // The comparison formats the date with XmlConvert in RoundtripKind mode, matching how
            // XAttribute stores a DateTime value. Otherwise every call would see a difference and
            // mark the tag dirty.
            if (attribute == null || attribute.Value != System.Xml.XmlConvert.ToString(lastModified, System.Xml.XmlDateTimeSerializationMode.RoundtripKind))
            {
                productElement.SetAttributeValue("LastModified", lastModified);
                isDirty = true;
            }

            string sessionID = SessionID;
            if (tagElement.GetElementValueAsString("./TAG/SessionID") != sessionID &&
                XBDom.SetElementValue(tagElement, "./TAG/SessionID", sessionID))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute("SessionID");
            if (attribute == null || attribute.Value != sessionID)
            {
                productElement.SetAttributeValue("SessionID", sessionID);
                isDirty = true;
            }

            // The session ID is kept on three places: the TAG element, the Product attribute and
            // the Rules attribute.
            attribute = rulesElement.Attribute("SessionID");
            if (attribute == null || attribute.Value != sessionID)
            {
                rulesElement.SetAttributeValue("SessionID", sessionID);
                isDirty = true;
            }

            string version = Version;
            if (tagElement.GetElementValueAsString("./TAG/TagVersion") != version &&
                XBDom.SetElementValue(tagElement, "./TAG/TagVersion", version))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute("TagVersion");
            if (attribute == null || attribute.Value != version)
            {
                productElement.SetAttributeValue("TagVersion", version);
                isDirty = true;
            }

            // This is the element PerformTagVersionUpdate compares against, so it is kept equal to
            // Version.
            if (tagElement.GetElementValueAsString("./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value") != version &&
                XBDom.SetElementValue(tagElement, "./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value", version))
            {
                isDirty = true;
            }

            // Valid is formatted once so that the element text and the attribute are compared as
            // the same string.
            string valid = XBDom.FormatValueForXML(Valid);
            if (tagElement.GetElementValueAsString("./TAG/Valid") != valid &&
                XBDom.SetElementValue(tagElement, "./TAG/Valid", valid))
            {
                isDirty = true;
            }

            attribute = productElement.Attribute(ParamAlias_UnitValid);
            if (attribute == null || attribute.Value != valid)
            {
                productElement.SetAttributeValue(ParamAlias_UnitValid, valid);
                isDirty = true;
            }

            string projectName = Project.Name;
            // The project name lives in a Property element named proj_name under Project; the
            // element is added when absent and updated when it differs.
            XElement projectNameElement = tagElement.XPathSelectElement("./TAG/L3Rules/Project").Elements("Property")
                .Where(e => e.Attribute("name").Value == "proj_name").Elements("Value").FirstOrDefault();
            if (projectNameElement == null)
            {
                var property = new XElement("Property", new XAttribute("name", "proj_name"), new XElement("Value", projectName));
                tagElement.XPathSelectElement("./TAG/L3Rules/Project").Add(property);
                isDirty = true;
            }
            else if (projectNameElement.Value != projectName)
            {
                projectNameElement.Value = projectName;
                isDirty = true;
            }

            string rulesVersion = "1.2";
            attribute = rulesElement.Attribute("Version");
            if (attribute == null || attribute.Value != rulesVersion)
            {
                rulesElement.SetAttributeValue("Version", rulesVersion);
                isDirty = true;
            }

            // This method only ever raises _isDirty; it is cleared elsewhere, for example in
            // Refresh.
            if (isDirty)
            {
                _isDirty = true;
            }
        }

        /// <summary>
        /// Has the bound rules write their state into the shared configuration over the DOM root.
        /// It then clears IsDOMDirty on the parameters, whose values are now in the DOM through the
        /// rules.
        /// </summary>
        private void updateDOMFromRules()
        {
            if (!IsRulesBound) return;

            TagXMLXBuilderConfiguration configuration = getTagXMLRulesConfiguration();
            if (configuration == null)
            {
                throw new TagException("Unable to get a Tag XML Rules Configuration.");
            }

            Rules.PersistConfiguration(configuration);

            // Update all dirty rules parameters IsDOMDirty property since they should have been updated.
            foreach (RulesTagPrimusParameter parameter in getDOMDirtyRulesParameters())
            {
                parameter.IsDOMDirty = false;
            }
        }

        /// <summary>
        /// Skipped for builders that do not generate SAP data. Rendering happens before the old
        /// SapData is removed, so a render failure is shown and the DOM keeps its previous SapData.
        /// </summary>
        private void updateDOMSapXml()
        {
            if (!BuilderInfo.GeneratesSAPData) return;

            XElement sapDataElement;

            try
            {
                sapDataElement = SAPXmlRenderer.Render(TagDOM);
            }
            catch (Exception ex)
            {
                Error.ShowMessage("Error occurred generating SAP XML. \n" + ex.Message, string.Empty);
                return; // Continue to ignore exceptions while rendering SAPData.
            }

            XElement existingSapDataElement = this.TagDOM.RootElement.GetElement("./TAG/L3Rules/Project/Application/System/Product/Rules/SapData");
            if (existingSapDataElement != null)
            {
                // Lazily remove any existing SapData element, if it exists, so that SapXmlRenderer can always insert a new one.
                existingSapDataElement.Remove();
            }

            // The new SapData is added under the Rules element, and a missing Rules element throws
            // ElementNotFoundTagException.
            XElement ruleElement = TagDOM.GetElementRules();
            if (ruleElement != null)
            {
                ruleElement.Add(sapDataElement);
            }
            else
            {
                throw new ElementNotFoundTagException("Rules", "Rules node not found to add SapData to");
            }
        }

        private void updateRulesState()
        {
            Console.WriteLine("Begin updateRulesState");

            if (!IsRulesBound) return;

            Console.WriteLine("End updateRulesState");
        }

        /// <summary>
        /// Recomputes the unit validity only while unbound and only when the builder has that
        /// parameter. The result is true only when both validities are Valid; for example,
        /// configuration Valid and performance Unknown gives false.
        /// </summary>
        private void updateValidityParameter()
        {
            if (IsRulesBound) return;
            if (_unitValidParam == null) return;

            bool valid =
                ConfigurationValid == TagValidity.Valid &&
                PerformanceValid == TagValidity.Valid;

            _unitValidParam.Value = valid;
        }
        #endregion Private Methods

        #region Event Helpers
        /// <summary>
        /// The helpers raise their event only when at least one handler is subscribed, and the
        /// handlers run synchronously on the calling thread.
        /// </summary>
        protected void OnConfigurationValidChanged(TagEventArgs e)
        {
            if (ConfigurationValidChanged != null)
            {
                ConfigurationValidChanged(this, e);
            }
        }

        protected void OnPerformanceValidChanged(TagEventArgs e)
        {
            if (PerformanceValidChanged != null)
            {
                PerformanceValidChanged(this, e);
            }
        }

        protected void OnRefreshed(TagEventArgs e)
        {
            if (Refreshed != null)
            {
                Refreshed(this, e);
            }
        }
        protected void OnRulesBound(TagEventArgs e)
        {
            if (RulesBound != null)
            {
                RulesBound(this, e);
            }
        }
        protected void OnRulesUnbound(TagEventArgs e)
        {
            if (RulesUnbound != null)
            {
                RulesUnbound(this, e);
            }
        }
        #endregion Event Helpers
    }
}
