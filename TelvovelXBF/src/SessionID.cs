using System;

namespace Telvovel.XBF
{
    /// <summary>
    /// A session ID is three dot-separated parts, PDSG.ProjectID.TagID, for example "ABC.12.345";
    /// ToString rebuilds the same form that parseSessionID accepts.
    /// </summary>
    public class SessionID
    {
        #region Fields

        private int _projectID;
        private int _tagID;
        private string _pdsg = "";

        #endregion Fields

        /// <summary>
        /// The toString representation of the session ID
        /// </summary>
        #region Methods

        public override string ToString()
        {
            // Output round-trips through the string constructor only while PDSG holds no dot and
            // is not empty, since the parser rejects both.
            return this.PDSG + "." + this.ProjectID.ToString() + "." + this.TagID.ToString();
        }

        /// <summary>
        /// parse a supplied sessionID and fill in the member variables
        /// </summary>
        /// <param name="sessionID">The string to parse</param>
        private void parseSessionID(string sessionID)
        {
            // does the ID have any content?
            if (sessionID.Length == 0)
            {
                // A null string fails on the Length check with NullReferenceException before
                // reaching this throw.
                throw new ArgumentNullException("sessionID", "SessionID was not supplied.");
            }
            else
            {
                // is it properly formatted?
                string[] idArray = sessionID.Split(new char[] { '.' });
                // Splitting on every dot means a PDSG containing a dot yields more than three
                // parts and is rejected.
                if (idArray.Length != 3)
                {
                    throw new ArgumentException(String.Format("SessionID {0} is not properly formatted.", sessionID), "sessionID");
                }

                // pdsg should always have something in it
                if (idArray[0].Length == 0)
                {
                    throw new ArgumentException(String.Format("SessionID '{0}' PDSG '{1}'is not properly formatted.", sessionID, idArray[0]), "sessionID");
                }
                // PDSG is stored before the numeric parts are checked, so a later failure leaves
                // it already set.
                _pdsg = idArray[0];

                // does projectID have any content?
                if (idArray[1].Length == 0)
                {
                    throw new ArgumentException(String.Format("SessionID '{0}' ProjectID '{1}' is not properly formatted.", sessionID, idArray[1]), "sessionID");
                }

                // is projectID numeric?
                if (!Int32.TryParse(idArray[1], out _projectID))
                {
                    throw new ArgumentException(String.Format("SessionID '{0}' ProjectID '{1}' is not numeric.", sessionID, idArray[1]), "sessionID");
                }

                // does taggirdID have any content?
                if (idArray[2].Length == 0)
                {
                    throw new ArgumentException(String.Format("SessionID '{0}' TagID '{1}' is not properly formatted.", sessionID, idArray[2]), "sessionID");
                }

                // is taggridID numeric?
                if(!Int32.TryParse(idArray[2], out _tagID))
                {
                    throw new ArgumentException(String.Format("SessionID '{0}' TagID '{1}' is not numeric.", sessionID, idArray[2]), "sessionID");
                }
            }
        }

        #endregion Methods

        #region ctor

        /// <summary>
        /// The default constructor leaves PDSG empty and both IDs at zero.
        /// </summary>
        public SessionID()
            : base() {}

        public SessionID(string sessionID) :
        base()
        {
            parseSessionID(sessionID);
        }

        #endregion ctor

        #region Properties

        /// <summary>
        /// PDSG of the session.
        /// </summary>
        public string PDSG
        {
            get
            {
                return _pdsg;
            }
            set
            {
                _pdsg = value;
            }
        }

        /// <summary>
        /// Project ID of the session.
        /// </summary>
        public int ProjectID
        {
            get
            {
                return _projectID;
            }
            set
            {
                _projectID = value;
            }
        }

        /// <summary>
        /// Tag ID of the session.
        /// </summary>
        public int TagID
        {
            get
            {
                return _tagID;
            }
            set
            {
                _tagID = value;
            }
        }

        #endregion Properties
    }
}
