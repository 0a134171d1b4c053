/*
 * Defines plain data classes for tags. A Tag row carries state, action and visibility flags, and a
 * TagInformation record holds a subset of Tag's values. In the nested configuration model, a
 * TagConfiguration holds rules and each rule holds its allowed values. TagInputJSON and Input
 * describe a builder's inputs as name and value pairs. The classes hold no logic and share no
 * state.
 */
using System;

namespace MIRENO.NgModel
{    
    public class Tag
    {
        public string TagId { get; set; }
        public string ProjectId { get; set; }
        public int ValidConfigurationState { get; set; }
        public int ValidPerformance { get; set; }
        public string TagVersion { get; set; }
        public string LatestVersion { get; set; }
        public int TagQty { get; set; }
        public string TagName { get; set; }
        public string PartNumber { get; set; }
        public int Status { get; set; }
        public string StatusTooltip { get; set; }
        /// <summary>
        /// Most actions have two flags, an Is flag listed first and an IsVisible flag further down.
        /// IsSubmittal, IsCompare, IsSCF and IsEngineeringReport have no Visible partner.
        /// </summary>
        public bool IsEditSelection { get; set; }
        public bool IsCopyTag { get; set; }
        public bool IsCopyTagToProject { get; set; }
        public bool IsDeleteTag { get; set; }
        public bool IsCalculations { get; set; }
        public bool IsReports { get; set; }
        public bool IsEditConfiguration { get; set; }
        public bool IsUpgrade { get; set; }
        public bool IsImport { get; set; }
        public bool IsExport { get; set; }
        public bool IsSubmittal { get; set; }
        public bool IsCompare { get; set; }
        public bool IsCSO { get; set; }
        public bool IsDrawingManager { get; set; }
        /// <summary>
        /// Holds the tag's input as a single string; the TagInputJSON class below is a separate
        /// type with the same name.
        /// </summary>
        public string TagInputJSON { get; set; }
        public string TagModel { get; set; }
        public object TagSize { get; set; }
        public bool IsEditSelectionVisible { get; set; }
        public bool IsCopyTagVisible { get; set; }
        public bool IsCopyTagToProjectVisible { get; set; }
        public bool IsDeleteTagVisible { get; set; }
        public bool IsCalculationsVisible { get; set; }
        public bool IsReportsVisible { get; set; }
        public bool IsEditConfigurationVisible { get; set; }
        public bool IsUpgradeVisible { get; set; }
        public bool IsImportVisible { get; set; }
        public bool IsExportVisible { get; set; }
        public bool IsCSOVisible { get; set; }
        public bool IsDrawingManagerVisible { get; set; }
        public bool IsSCF { get; set; }
        public bool IsEngineeringReport { get; set; }
    }

    
    public class TagConfiguration
    {
        public string TagConfigurationId { get; set; }
        public string TagId { get; set; }
        public string ProducBuilder { get; set; }
        /// <summary>
        /// Typed as object, so each input element keeps whatever shape it is given.
        /// </summary>
        public Object[] ConfigurationInput { get; set; }
        /// <summary>
        /// Each rule carries its own Values array, giving a configuration, rule and value hierarchy
        /// two arrays deep.
        /// </summary>
        public Configurationrule[] ConfigurationRules { get; set; }
    }
    public class Configurationrule
    {
        public string Value { get; set; }
        public string ValueDesc { get; set; }
        /// <summary>
        /// IsRelaxed and IsUserSelected are strings rather than bools, so their text is passed on
        /// as given.
        /// </summary>
        public string IsRelaxed { get; set; }
        public string IsUserSelected { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public ConfigurationRulesValue[] Values { get; set; }
    }

    public class ConfigurationRulesValue
    {
        public string Value { get; set; }
        public string State { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// Every property here also exists on Tag with the same name and type, so values can be copied
    /// across one to one.
    /// </summary>
    public class TagInformation
    {
        public string TagId { get; set; }
        public string ProjectId { get; set; }
        public string TagVersion { get; set; }
        public string TagInputJSON { get; set; }
        public int TagQty { get; set; }
        public string TagName { get; set; }
        public string PartNumber { get; set; }
        public string TagModel { get; set; }
        public object TagSize { get; set; }
    }

    public class TagInputJSON{
        /// <summary>
        /// Inputs are an array of name and value string pairs, so a value of any kind must be
        /// carried as text.
        /// </summary>
        public Input[] Input { get; set; }
        public string BuilderName { get; set; }
        public string CalcType { get; set; }
        public string CalcName { get; set; }
        public string CalcId { get; set; }
        public string SelectedModel { get; set; }
        public object CalcApiInputXml { get; set; }
        public object Rules { get; set; }
        /// <summary>
        /// Unit of measure is an int code, unlike the text fields around it.
        /// </summary>
        public int UnitOfMeasure { get; set; }
    }

    public class Input
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
