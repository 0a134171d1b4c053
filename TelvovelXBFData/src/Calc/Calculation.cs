/*
 * Calculations are created on demand: the pool finds the builder by PDSG in the repository
 * settings, reads the settings for the calculation type, builds an inline or performance
 * calculation and stores it under its key. A calculation keeps its COM object in _calc, creating
 * it through COMInterop on the first Execute and releasing it on Dispose.
 */
using System;
using System.Xml.Linq;
using Telvovel.XBF.Settings;

namespace Telvovel.XBF.Calc
{
    /// <summary>
    /// A builder calculation called by late binding on the COM object named by its ProgID; the
    /// object is created on the first Execute.
    /// </summary>
    internal abstract class Calculation : XBObject
    {
        /// <summary>
        /// Null until the first Execute, and set back to null after release in Dispose.
        /// </summary>
        protected object _calc;

        protected Calculation(string pdsg, CalculationType type, string progID, string methodName)
        {
            PDSG = pdsg;
            Type = type;
            ProgID = progID;
            MethodName = methodName;
        }

        public string PDSG { get; private set; }
        public CalculationType Type { get; private set; }
        public string ProgID { get; private set; }
        public string MethodName { get; private set; }
        public string Key { get { return GetKey(PDSG, Type); } }

        public static string GetKey(string pdsg, CalculationType type)
        {
            // E.g. PDSG "P1" with type Inline gives "P1.Inline": the type's name after a dot.
            return pdsg + "." + type;
        }

        /// <summary>
        /// Base step for overrides: rejects a null tag, then makes sure the COM object exists; its
        /// true says nothing of a calculation result.
        /// </summary>
        public virtual bool Execute(XElement tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            if (_calc == null)
            {
                _calc = COMInterop.GetCOMInstance(ProgID);
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (_calc != null)
                    {
                        // ComRelease releases only real COM objects; a managed object is left
                        // alone.
                        ComRelease.Release(_calc);
                        _calc = null;
                    }
                }
                finally
                {
                    // In finally, so base disposal runs even when the release throws.
                    base.Dispose(disposing);
                }
            }
        }
    }

    public class MissingCalculationException : ApplicationException
    {
        public MissingCalculationException(string message) : base(message) { }
    }

    /// <summary>
    /// Creates calculations from the builders' calculation settings and keeps them by key.
    /// </summary>
    internal class BuilderCalculationPool : CalculationPool
    {
        private readonly RepositoryInfo _info;

        public BuilderCalculationPool(RepositoryInfo info)
        {
            _info = info;
        }

        /// <summary>
        /// Answers null when there are no settings, no builder with this PDSG or no entry for this
        /// type; settings are keyed by the type's name as text.
        /// </summary>
        protected override Calculation createCalculation(string pdsg, CalculationType calcType)
        {
            BuilderInfo builder;
            CalcInfo calcInfo;
            if (_info == null || !_info.Builders.TryGetValue(pdsg, out builder) ||
                !builder.Calculations.TryGetValue(calcType.ToString(), out calcInfo))
            {
                return null;
            }

            Calculation calc;
            // Inline gets InlineCalculation; every other type becomes a PerformanceCalculation.
            if (calcType == CalculationType.Inline)
                calc = new InlineCalculation(pdsg, calcInfo.ProgID, calcInfo.Method);
            else
                calc = new PerformanceCalculation(pdsg, calcInfo.ProgID, calcInfo.Method);

            // Stored under Key, the PDSG and type pair, for later lookup.
            _calculations.Add(calc.Key, calc);
            return calc;
        }
    }
}
