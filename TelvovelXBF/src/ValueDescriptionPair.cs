/*
 * Holds a value string together with a description for display.
 */
namespace Telvovel.XBF
{
    public class ValueDescriptionPair
    {
        #region Fields

        private string _description;
        private string _value;

        #endregion Fields

        #region Properties
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// String conversion shows only the description, so the value stays behind it.
        /// </summary>
        public override string ToString()
        {
            return this.Description;
        }

        #endregion Methods

        #region ctor

        /// <summary>
        /// Value comes first in the parameters, and both default to empty strings instead of null.
        /// </summary>
        public ValueDescriptionPair(string value = "", string description = "")
        {
            _description = description;
            _value = value;
        }

        #endregion ctor
    }
}
