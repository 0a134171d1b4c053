/*
 * Converts an English-unit value into display text for the chosen unit system, running it through
 * a new Unit32.clsUnits and formatting the result with the format string for that system.
 */
using System;
using Unit32;

namespace Telvovel.XBF.Units
{
    public static class UnitConverter
    {
        public static string ConvertValueToText(double englishValue, Unit32.UnitOfMeasure targetUnitOfMeasure, UnitCnv units, string formatEnglish = null, string formatMetric = null)
        {
            // Stays "0" if anything in the try block throws, because the empty catch discards
            // every exception.
            string displayValue = "0";
            try
            {
                var clsCon = new Unit32.clsUnits();
                // The target system is set on the converter before CnvToDevice is called.
                clsCon.CurrentUnitOfMeasure = targetUnitOfMeasure;
                var deviceValue = clsCon.CnvToDevice(englishValue, units);

                string format;
                if (targetUnitOfMeasure == UnitOfMeasure.nMETRIC)
                    format = formatMetric;
                else
                    format = formatEnglish;

                // A null or empty format falls back to plain ToString, as when nMETRIC is chosen
                // but formatMetric is left null.
                if (String.IsNullOrEmpty(format))
                    displayValue = deviceValue.ToString();
                else
                    displayValue = deviceValue.ToString(format);
            }
            catch
            {
            }

            return displayValue;
        }
    }
}
