/*
 * Keeps calculations keyed by a string built from a PDSG value and a calculation type. Acquire
 * returns the stored calculation when the key is present and otherwise leaves creation to a
 * subclass. Disposal disposes every stored calculation when disposing is true.
 */
using System;
using System.Collections.Generic;

namespace Telvovel.XBF.Calc
{
    abstract internal class CalculationPool : XBObject
    {
        protected Dictionary<String, Calculation> _calculations;

        public CalculationPool()
        {
            _calculations = new Dictionary<string, Calculation>();
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed == false)
            {

                try
                {
                    if (disposing)
                    {
                        // dependent resources

                        foreach (Calculation calc in _calculations.Values)
                        {
                            calc.Dispose();
                        }
                    }

                    // The dictionary reference is cleared on both dispose paths. Because this sits
                    // inside try/finally, base.Dispose still runs if one calculation's Dispose
                    // throws.
                    _calculations = null;
                }
                finally
                {
                    // NOTE: call dispose on base class
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// After disposal _calculations is null, so this guard must come first. This method only
        /// reads the dictionary; whether a created calculation is stored for later lookups depends
        /// on createCalculation.
        /// </summary>
        public Calculation Acquire(String pdsg, CalculationType calcType)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(this.GetType().Name);


            String key = Calculation.GetKey(pdsg, calcType);
            if (_calculations.ContainsKey(key))
            {
                return _calculations[key];
            }

            return createCalculation(pdsg, calcType);
        }

        abstract protected Calculation createCalculation(String pdsg, CalculationType calcType);
    }
}
