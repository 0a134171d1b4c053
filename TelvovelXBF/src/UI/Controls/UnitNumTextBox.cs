/*
 * NumTextBox whose stored Value and displayed text differ by a conversion through Unit32. Text is
 * parsed as a double and passed through UnitConverter.CnvFromDevice with UnitType to become Value,
 * and Value passes through CnvToDevice before it is shown. FormatString returns FormatMetric or
 * FormatEnglish depending on the converter's current unit system, and the base class's
 * updateTextFromValue reads it. Min and Max are rendered through the same conversion into a range
 * tooltip. Changing the formats, converter or unit type redraws both the text and the tooltip.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Telvovel.XBF.UI.Controls
{
    [ToolboxBitmap(typeof (TextBox))]
    [ToolboxItem(true)]
    public class UnitNumTextBox : NumTextBox
    {
        private const string DEFAULT_MAX_TEXT = "Max = ";
        private const string DEFAULT_MIN_TEXT = "Min = ";
        private const string DEFAULT_NO_LIMITS = "No Limits";
        protected double _min;
        /// <summary>
        /// Range limits shown in the tooltip. Both at 0, or Min above Max, displays the no-limits
        /// text.
        /// </summary>
        protected double _max;

        /// <summary>
        /// C# runs this initializer before the NumTextBox constructor. That constructor already
        /// calls updateTextFromValue, which reaches this class's convertValueToText and
        /// FormatString, so the converter must exist by then.
        /// </summary>
        protected Unit32.clsUnits _unitConverter = new Unit32.clsUnits();

        protected Unit32.UnitCnv _unitType;

        /// <summary>
        /// Initialized to "" for the same reason: FormatString is read during the base constructor,
        /// and the base code takes its Length.
        /// </summary>
        protected string _formatEnglish = "";
        protected string _formatMetric = "";
        private bool _showToolTip = true;

        private ToolTip _toolTip;

        public UnitNumTextBox()
        {
            _unitConverter = new Unit32.clsUnits();
            // The field's converter is replaced with a fresh one set to metric, so a new box
            // starts with FormatMetric as its format.
            _unitConverter.CurrentUnitOfMeasure = Unit32.UnitOfMeasure.nMETRIC;

            _toolTip = new ToolTip();
            _toolTip.InitialDelay = 300;
            _toolTip.ReshowDelay = 0;
            _toolTip.Active = true;
            _toolTip.ShowAlways = true;
        }

        [Category("Appearance")]
        [Description("Format string to format the display of English units when the control does not have focus")]
        [DefaultValue("")]
        public string FormatEnglish
        {
            get
            {
                return _formatEnglish;
            }
            set
            {
                if (_formatEnglish != value)
                {
                    _formatEnglish = value;
                    // The box is redrawn only when the changed format belongs to the unit system
                    // currently in use.
                    if (UnitSystem == Unit32.UnitOfMeasure.nENGLISH)
                    {
                        updateTextFromValue();
                        setToolTipText();
                    }
                }
            }
        }

        [DefaultValue("")]
        [Category("Appearance")]
        [Description("Format string to format the display of Metric units when the control does not have focus")]
        public string FormatMetric
        {
            get
            {
                return _formatMetric;
            }
            set
            {
                if (_formatMetric != value)
                {
                    _formatMetric = value;
                    if (UnitSystem == Unit32.UnitOfMeasure.nMETRIC)
                    {
                        updateTextFromValue();
                        setToolTipText();
                    }
                }
            }
        }

        [Category("Data")]
        [DefaultValue(0)]
        [Description("Maximum valid value in English units")]
        public double Max
        {
            get
            {
                return _max;
            }
            set
            {
                // Max refreshes the tooltip only when the value changes; the Min setter below
                // refreshes it on every assignment.
                if (_max != value)
                {
                    _max = value;
                    setToolTipText();
                }
            }
        }

        [Category("Data")]
        [DefaultValue(0)]
        [Description("Minimum valid value in English units")]
        public double Min
        {
            get
            {
                return _min;
            }
            set
            {
                if (_min != value)
                {
                    _min = value;
                }

                setToolTipText();
            }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Show or hide the tooltip displaying valid ranges")]
        public bool ShowToolTip
        {
            get
            {
                return _showToolTip;
            }
            set
            {
                if (_showToolTip != value)
                {
                    _showToolTip = value;
                    // Turning the tooltip on rebuilds its text, because setToolTipText returns
                    // early while ShowToolTip is false. Turning it off clears the tooltip from the
                    // control.
                    if (_showToolTip)
                    {
                        setToolTipText();
                    }

                    else
                    {
                        _toolTip.RemoveAll();
                    }

                    _toolTip.Active = _showToolTip;
                }
            }
        }

        [Browsable(false)]
        public Unit32.clsUnits UnitConverter
        {
            get
            {
                return _unitConverter;
            }
            set
            {
                if (_unitConverter != value)
                {
                    _unitConverter = value;
                    updateTextFromValue();
                    setToolTipText();
                }
            }
        }

        [Browsable(false)]
        public Unit32.UnitOfMeasure UnitSystem
        {
            get
            {
                // A null converter is reported as English, so FormatString then returns
                // FormatEnglish.
                if (_unitConverter == null)
                {
                    return Unit32.UnitOfMeasure.nENGLISH;
                }

                return _unitConverter.CurrentUnitOfMeasure;
            }
        }

        [Category("Data")]
        [DefaultValue(Unit32.UnitCnv.NO_CONV)]
        [Description("Type of unit conversion")]
        public Unit32.UnitCnv UnitType
        {
            get
            {
                return _unitType;
            }
            set
            {
                // Values below 0 or above the converter's Count throw before any state changes; a
                // valid new type redraws the text with the new conversion.
                if ((int) value < 0 || (int) value > _unitConverter.Count)
                {
                    throw new ArgumentOutOfRangeException("Invalid Unit Type.");
                }

                if (_unitType != value)
                {
                    _unitType = value;
                    updateTextFromValue();
                    setToolTipText();
                }
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override string FormatString
        {
            get
            {
                // The getter ignores the value the base setter stores and picks the format for the
                // converter's current system. The base class uses it for the unfocused display,
                // and setToolTipText uses it for the limits.
                return UnitSystem == Unit32.UnitOfMeasure.nMETRIC ? FormatMetric : FormatEnglish;
            }
            set
            {
                base.FormatString = value;
            }
        }

        protected override decimal convertTextToValue(string text)
        {
            double v;
            // Text that fails to parse becomes 0 and is still passed through CnvFromDevice.
            double.TryParse(text, out v);
            v = UnitConverter.CnvFromDevice(v, UnitType);
            try
            {
                // Convert.ToDecimal throws OverflowException for a double outside decimal range,
                // including infinity or NaN; such a result becomes 0.
                return Convert.ToDecimal(v);
            }
            catch (OverflowException)
            {
                return new Decimal(0);
            }
        }

        protected override string convertValueToText(decimal value, string formatString = null)
        {
            var v = Convert.ToDouble(value);
            // The conversion runs on a double, so the display is formatted with double format
            // strings, not decimal ones.
            v = UnitConverter.CnvToDevice(v, UnitType);
            if (formatString == null)
            {
                return v.ToString();
            }

            return v.ToString(formatString);
        }

        protected void setToolTipText()
        {
            var tooltipText = "";
            // A hidden tooltip is left as it is; the ShowToolTip setter has already cleared it.
            if (!ShowToolTip) return;

            if ((_min == 0.0 && _max == 0.0) || _min > _max)
            {
                tooltipText = DEFAULT_NO_LIMITS;
            }
            else
            {
                decimal minValAsDecimal;
                decimal maxValAsDecimal;

                string minValAsString;
                try
                {
                    minValAsDecimal = Convert.ToDecimal(_min);
                    // Limits go through the same conversion and format as the text, so the tooltip
                    // is shown in the units the user types. For example, Min 1 and Max 5 give "Min
                    // = " plus the converted 1, then " , Max = " plus the converted 5.
                    minValAsString = convertValueToText(minValAsDecimal, FormatString);
                }
                catch (OverflowException)
                {
                    // An out-of-range limit is shown as this message, and the other limit is still
                    // rendered.
                    minValAsString = "[Overflow Exception Converting Min Value]";
                }

                string maxValAsString;
                try
                {
                    maxValAsDecimal = Convert.ToDecimal(_max);
                    maxValAsString = convertValueToText(maxValAsDecimal, FormatString);
                }
                catch (OverflowException)
                {
                    maxValAsString = "[Overflow Exception Converting Max Value]";
                }

                tooltipText = LanguageTranslation(DEFAULT_MIN_TEXT) + minValAsString + " , " +
                              LanguageTranslation(DEFAULT_MAX_TEXT) + maxValAsString;
            }

            _toolTip.SetToolTip(this, tooltipText);
        }

        private string LanguageTranslation(string text)
        {
            // Returns its input unchanged, so the tooltip labels appear exactly as the constants
            // spell them.
            return text;
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip is released with the control.
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
