using System.Collections.Generic;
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
        /// Compares entries by key, so two rows with the same pairs in a different insertion order
        /// are equal. GetHashCode is not overridden to match.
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
            foreach (KeyValuePair<string, string> property in Properties)
            {
                string value;
                if (!row.Properties.TryGetValue(property.Key, out value) || property.Value != value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
