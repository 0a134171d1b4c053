using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telvovel.XBF.Rules;

namespace Telvovel.XBF.Data
{
    /// <summary>
    /// This class acts as a Primus parameter that is linked directly to a particular parameter in the 
    /// tags rules.  It keeps it's value updated to the value in the rules, and will update the rules with
    /// the value of this parameter, if the value in the rules is set.  So the container must listen to
    /// ParameterChanged events to detect and react to value changes.
    /// </summary>
    public class RulesTagPrimusParameter : PrimusParameter
    {
        private RulesTag _tag;
        /// <summary>
        /// Indicates that one or more characteristics that are either persisted (i.e. GetHashCode) or
        /// that influence behavior (i.e. Visible or Enabled) have been changed since the last save/refresh.
        /// Used to determine if the tag file should be saved, or if a performance assessment should be performed.
        /// </summary>
        protected bool _isDirty;
        /// <summary>
        /// Indicates that one or more persistable characteristics have changed since the last save/refresh.
        /// Such characteristics are those that are saved in the DOM.  Such characteristics are Name, Valid, Visible,
        /// Enabled, and Value.
        /// </summary>
        protected bool _isDOMDirty;
        /// <summary>
        /// Indicates that a characteristic of the primus parameter has been changed since the last save/refresh of
        /// the parameter from the rules.
        /// </summary>
        protected bool _isRulesDirty;
        /// <summary>
        /// Indicates that something affecting rule state (Valid, Visible, or Enabled) has changed.  Used to flag the need to
        /// re-evaluate the tag configuration and performance with primus.
        /// </summary>
        protected bool _isRuleStateDirty;
        /// <summary>
        /// Establishes if the parameter affects configuration
        /// </summary>
        private bool _affectsConfiguration;
        /// <summary>
        /// Establishes if the parameter affects performance
        /// </summary>
        private bool _affectsPerformance;

        /// <summary>
        ///  Initializes the object as a wrapper to a parameter in the tags rules
        /// </summary>
        /// <param name="tag">The tag that will be monitored for parameter changes</param>
        /// <param name="fullName">The name of the parameter to monitor (dot-separated name relative to tag)</param>
        /// <param name="affectsConfiguration">Tells if the parameter, when changed, affects configuration.</param>
        /// <param name="affectsPerformance">Tells if the parameter, when changed, affects performance.</param>
        public RulesTagPrimusParameter(RulesTag tag, string fullName, bool affectsConfiguration = true, bool affectsPerformance = true)
            : base("", ParamDataType.Double, null)     // Will initialize self from rules later
        {
            // Refresh settings from tag DOM
            if (tag == null)
            {
                // The tag must be set before RefreshFromDOM runs below, because GetDOMElement and
                // IsInitialized both read Tag.
                throw new ArgumentNullException("tag");
            }

            _tag = tag;
            
            if (string.IsNullOrEmpty(fullName))
            {
                throw new ArgumentNullException("fullName");
            }
            // FullName must be set before the first refresh, since it is the key used to find this
            // parameter in both the DOM and the rules.
            _fullName = fullName;
            _affectsConfiguration = affectsConfiguration;
            _affectsPerformance = affectsPerformance;

            // Set flag to indicate if this is a first load, in which case the dirty flags will be set to false when refreshing
            // from the DOM.
            bool isFirstLoad = true;
            // Do the initial refresh from the DOM, which has the values that were saved from a prior session
            RefreshFromDOM(isFirstLoad);
            // If the rules are loaded, then refresh the value from the rules, which will be the default unless a particular value
            // was supplied
            if (tag.IsRulesBound)
            {
                // This runs after the DOM load, so values from the rules win over saved ones. Any
                // difference does set the dirty flags and raise ParameterChanged, unlike the DOM
                // load.
                RefreshFromRules();
            }
        }

        /// <summary>
        /// Frees resources managed by this object
        /// </summary>
        /// <param name="disposing">True = Discard entire object; false = Objects finalization</param>
        protected override void Dispose(bool disposing)
        {
            // Free your own state (unmanaged objects).
            // Set large fields to null.
            // Call Dispose on your base class
            if (!IsDisposed)
            {
                // The finally block makes sure the base class is disposed even if clearing state
                // throws.
                try
                {
                    // Once the tag is cleared, IsInitialized turns false and GetDOMElement returns
                    // null.
                    _tag = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Establishes if the parameter affects configuration
        /// </summary>
        public bool AffectsConfiguration
        {
            get { return _affectsConfiguration; }
        }

        /// <summary>
        /// Establishes if the parameter affects performance
        /// </summary>
        public bool AffectsPerformance
        {
            get { return _affectsPerformance; }
        }

        /// <summary>
        /// Indicates that one or more persistable characteristics have changed since the last save/refresh.
        /// Such characteristics are those that are saved in the DOM.  Such characteristics are Name, Valid, Visible,
        /// Enabled, and Value.
        /// </summary>
        public bool IsDOMDirty
        {
            get { return _isDOMDirty; }
            internal set { _isDOMDirty = value; }
        }

        /// <summary>
        /// Indicates that one or more characteristics that are either persisted (i.e. GetHashCode) or
        /// that influence behavior (i.e. Visible or Enabled) have been changed since the last save/refresh.
        /// Used to determine if the tag file should be saved, or if a performance assessment should be performed.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            internal set { _isDirty = value; }
        }


        /// <summary>
        /// Indicates that this object has been initialized from the rules.
        /// </summary>
        public override bool IsInitialized
        {
            // This is also false after Dispose, because the tag reference is cleared there.
            get { return base.IsInitialized && Tag != null; }
        }
       
        /// <summary>
        /// Indicates if this parameter, which exists in the tags DOM, is bound to 
        /// a similarly named parameter in the tags rules.
        /// </summary>
        public bool IsRulesBound
        {
            get
            {
                return Tag.IsRulesBound;
            }
        }

        /// <summary>
        /// Indicates that a characteristic of the primus parameter has been changed since the last save/refresh of
        /// the parameter from the rules.
        /// </summary>
        public bool IsRulesDirty
        {
            get { return _isRulesDirty; }
        }

        /// <summary>
        /// Indicates that something affecting rule state (Valid, Visible, or Enabled) has changed.  Used to flag the need to
        /// re-evaluate the tag configuration and performance with primus.
        /// </summary>
        public bool IsRulesStateDirty
        {
            get { return _isRuleStateDirty; }
            internal set { _isRuleStateDirty = value; }
        }
        
        /// <summary>
        ///  Gets the tag to which the parameter belongs
        /// </summary>
        public RulesTag Tag
        {
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// Gets the XElement that describes the position of this parameter in the tag's DOM.
        /// </summary>
        /// <returns></returns>
        public XElement GetDOMElement()
        {
            // Returning null here makes RefreshFromDOM throw KeyNotFoundException and UpdateDOM
            // fall into its missing-element branch.
            if (!IsInitialized) return null;
            return Tag.TagDOM.GetElementRulesParam(FullName);
        }
        

        /// <summary>
        /// Refreshes this parameter to match the incoming parameter, including type, name, description,
        /// and value.
        /// </summary>
        /// <param name="parameter">The IParameter to refresh values from.</param>
        /// <returns>True if the values were changed, false if no changes were made.</returns>
        public bool RefreshFromParameter(IParameter parameter )
        {
            bool hasChanges = false;

            ParamDataType newDataType = parameter.DataType;
            if (_dataType != newDataType)
            {
                // The dialog blocks until the user dismisses it. It shows once per type change,
                // because the new type is stored right after.
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Parameter {0} changed data type from {1} (DOM) to {2} (Rules).\n" +
                                            " You may need to update the data type of the parameter's primary column contraint to match the data type of the parameter.",
                            this.FullName, this._dataType.ToString(), newDataType.ToString()));
                this._dataType = newDataType;

                hasChanges = true;
            }

            // The rules value is converted to the current data type, which may just have changed
            // above. It is converted before comparing so that equal values in different CLR types
            // are not treated as equal by the dynamic comparison.
            dynamic newValue = this.convertToMatchDataType(parameter.Value);
            // The type check comes first. For example, a stored 1 (int) and an incoming 1.0
            // (double) count as a change even though they compare equal numerically.
            if ((this._value.GetType() != newValue.GetType()) || (this._value != newValue))
            {
                this._value = newValue;
                hasChanges = true;
            }
            if (parameter.Description != this._description)
            {
                this._description = parameter.Description;
                hasChanges = true;
            }
            if (parameter.Enabled != this._enabled)
            {
                this._enabled = parameter.Enabled;
                hasChanges = true;
            }
            if (parameter.Name != this._name)
            {
                this._name = parameter.Name;
                hasChanges = true;
            }
            if (parameter.Valid != this._valid)
            {
                this._valid = parameter.Valid;
                hasChanges = true;
            }
            if (parameter.Visible != this._visible)
            {
                this._visible = parameter.Visible;
                hasChanges = true;
            }
            // Constraints are compared with Equals, so whether an equal but separate constraints
            // object counts as a change depends on that type's Equals.
            if (!parameter.Constraints.Equals(this._constraints))
            {
                this._constraints = parameter.Constraints;
                hasChanges = true;
            }


            // Any single differing characteristic makes this true. The caller decides which dirty
            // flags that sets.
            return hasChanges;
        }

        /// <summary>
        /// Refreshes this parameter from the tags rules, updating the value, enabled, visible,
        /// valid, name, data type, and description as necessary.
        /// </summary>
        public void RefreshFromRules()
        {
            // Create a Parameter that is a clone of the parameter in the tag's engine.
            IParameter paramFromRules = Tag.Rules.GetParameter(FullName);
            if (paramFromRules == null)
            {
                // Every rules-bound parameter must exist in the rules under the same FullName. A
                // missing one is treated as an error, not skipped.
                throw new System.Collections.Generic.KeyNotFoundException("Parameter '" + FullName +
                                                                          "' can not be found in the rules.");
            }

            bool hasChanges = RefreshFromParameter(paramFromRules);
            // Here dirty flags are only ever raised, never cleared, so a pending save or recheck
            // from an earlier change is kept.
            this._isDirty = this._isDirty ? true : hasChanges;
            // The parameter now holds rules values the DOM does not have yet, so the DOM needs
            // rewriting.
            this._isDOMDirty = this._isDOMDirty ? true : hasChanges;
            // The parameter now matches the rules exactly, so nothing is pending toward them.
            this._isRulesDirty = false;
            this._isRuleStateDirty = this._isRuleStateDirty ? true : hasChanges;
            if (hasChanges)
            {
                // The event is raised only after all flags are updated, so listeners see a
                // consistent state.
                this.onParameterChanged(new ParameterChangedEventArgs(FullName));
            }
        }

        /// <summary>
        /// Refreshes the parameter based on the values contained in the DOM element.
        /// </summary>
        /// <param name="isFirstLoad">Indicates if this is the first time refreshing from the DOM.
        /// if so, then all the dirty flags will be set to false to turn off unnecessary refresh sequences.</param>
        public void RefreshFromDOM(bool isFirstLoad = false)
        {
            XElement elem = GetDOMElement();
            if (elem == null)
            {
                // The saved DOM must already contain this parameter. UpdateDOM is the path that
                // creates a missing element.
                throw new System.Collections.Generic.KeyNotFoundException("Parameter '" + FullName +
                                                                          "' can not be found in the tag.");
            }

            bool hasChanges = Refresh(elem);

            if (isFirstLoad)
            {
                // Values are still copied from the DOM. Only the change report is suppressed.
                hasChanges = false;     // Purposefully set this to false
            }
            this._isDirty = this._isDirty ? true : hasChanges;
            // This is the reverse of RefreshFromRules: the parameter now matches the DOM, but the
            // rules may differ, so only the rules flag is raised.
            this._isDOMDirty = false;
            this._isRulesDirty = this._isRulesDirty ? true : hasChanges;
            this._isRuleStateDirty = this._isRuleStateDirty ? true : hasChanges;
            if (hasChanges)
            {
                this.onParameterChanged(new ParameterChangedEventArgs(FullName));
            }
        }

        /// <summary>
        /// Updates the tag's DOM to be consistent with this parameter
        /// </summary>
        public void UpdateDOM()
        {
            // Get the existing element if one exists
            XElement elem = GetDOMElement();
            if (elem == null)
            {
                // We are missing required XElements for this parameter.  This means either the
                // parameter or the parameter's group are not contained in the DOM.
                // First, check for the missing group
                XElement groupElem = Tag.TagDOM.GetElementRulesGroup(GroupFullName);
                if (groupElem == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException("Unable to find the parameter element " + FullName +
                        " or its group to perform an update.");
                }
                // We found the group but not the parameter
                groupElem.Add(this.ToXElement());
            }
            else
            {
                // We found the parameter so replace the entire element
                elem.ReplaceWith(this.ToXElement());
            }
            // Only the DOM flag is cleared. _isDirty stays set because the tag file itself has not
            // been saved.
            this._isDOMDirty = false;
        }


        /// <summary>
        /// This method needs to handle all parameter changed actions
        /// </summary>
        protected override void doValueChangedActions()
        {
            // The base actions run first, before the flags are set or the rules are updated.
            base.doValueChangedActions();
            // Indicate that the tag needs to be saved
            _isDirty = true;
            // Indicate that the DOM needs to be refreshed
            _isDOMDirty = true;
            // Indicate that a rule refresh (performance assessment) is needed
            _isRulesDirty = true;
            // Indicate that the rule state has likely changed (Valid, Visible, or Enabled)
            _isRuleStateDirty = true;
            // Update the rule
            if (this.IsRulesBound)
            {
                try
                {
                    // Setting the value in the rules can trigger rule evaluation. The resulting
                    // changes come back through RefreshFromRules, not here.
                    Tag.Rules.SetValue(this.FullName, this._value);     
                }
                catch (Exception ex)
                {
                    // The exception is shown and then swallowed, so the local value stays changed
                    // even if the rules rejected it.
                    Error.ShowMessage(string.Format("Tag '{0}' \n Error setting value in Rules for Parameter '{1}' \n Value = '{2}' \n{3}", this.Tag.Name, this.FullName, this._value, ex.Message));
                }
            }
            else
            {
                // This is NOT A RULE BOUND PARAMETER
                // Must reset tag validity if this parameter has been marked as affecting performance and/or configuration
                if (AffectsConfiguration)
                {
                    Tag.ConfigurationValid = TagValidity.Unknown;
                }
                if(AffectsPerformance)
                {
                    Tag.PerformanceValid = TagValidity.Unknown;
                }

            }
        }

    }
}
