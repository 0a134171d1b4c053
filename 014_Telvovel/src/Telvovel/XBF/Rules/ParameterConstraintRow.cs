using System.Collections.Generic;
using System.Linq;
using System;

namespace Telvovel.XBF.Rules
{
    /// <summary>
    /// One row of a constraint table, keyed by column caption.
    /// </summary>
    public class ParameterConstraintRow
    {
        public Dictionary<string, string> Properties
        {
            get { return _properties; }
        }

        private Dictionary<string, string> _properties = new Dictionary<string, string>();

        /// <summary>
        /// Compares entries by position, so two rows with the same pairs in a different insertion
        /// order are unequal. GetHashCode is not overridden to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            if (!(obj is ParameterConstraintRow))
            {
                return false;
            }
            ParameterConstraintRow row = obj as ParameterConstraintRow;
            if (Properties.Count != row.Properties.Count)
            {
                return false;
            }
            // ElementAt on a Dictionary is linear, making this loop quadratic in the column count.
            for (int i = 0; i < Properties.Count; i++)
            {
                if (Properties.ElementAt(i).Key != row.Properties.ElementAt(i).Key)
                {
                    return false;
                }
                if (Properties.ElementAt(i).Value != row.Properties.ElementAt(i).Value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
