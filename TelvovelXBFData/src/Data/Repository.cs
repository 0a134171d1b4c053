/*
 * The constructor records itself as the shared Instance, so the latest repository built is the one
 * returned; Dispose clears Instance only while it still points at this one. Open reads the
 * settings through the proxy, and the calculation pool is built from them. Open tags are kept by
 * key and looked up by session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvovel.XBF.Calc;
using Telvovel.XBF.Rules;
using Telvovel.XBF.Settings;

namespace Telvovel.XBF.Data
{
    /// <summary>
    /// The loaded repository: builder settings, the framework proxy, the rules and calculation
    /// pools and the open tags. Open sets the shared instance.
    /// </summary>
    public class Repository : XBObject
    {
        /// <summary>
        /// Set by every constructor call; cleared in Dispose only when it is still this object.
        /// </summary>
        private static Repository _instance;

        private readonly XBFrameworkProxy _xbfProxy;
        private readonly RepositoryInfo _info;
        private readonly IRulesPool _rulesPool = new PrimusRulesPool();
        private readonly CalculationPool _calcsPool;
        private readonly Dictionary<string, ITag> _tags = new Dictionary<string, ITag>();

        internal Repository(XBFrameworkProxy xbfProxy, RepositoryInfo info)
        {
            _xbfProxy = xbfProxy;
            _info = info;
            _calcsPool = new BuilderCalculationPool(info);
            _instance = this;
        }

        public static Repository Open(XBFrameworkProxy xbfProxy)
        {
            return new Repository(xbfProxy, RepositoryInfo.GetInstance(xbfProxy));
        }

        public static Repository Instance { get { return _instance; } }

        public RepositoryInfo Info { get { return _info; } }
        public XBFrameworkProxy XBFProxy { get { return _xbfProxy; } }
        public IRulesPool RulesPool { get { return _rulesPool; } }
        internal CalculationPool CalcsPool { get { return _calcsPool; } }

        public void AddTag(ITag tag)
        {
            // Indexer assignment replaces a tag already stored under the same key instead of
            // throwing.
            _tags[tag.Key] = tag;
        }

        public ITag GetTag(string sessionID)
        {
            // Scans every stored tag; disposed tags stay in the dictionary but are never returned,
            // and with no match the result is null.
            return _tags.Values.FirstOrDefault(t => !t.IsDisposed && t.SessionID == sessionID);
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                try
                {
                    // Pools are disposed only on explicit disposal; the shared reference is
                    // cleared in either case.
                    if (disposing)
                    {
                        _rulesPool.Dispose();
                        _calcsPool.Dispose();
                    }
                    if (_instance == this) _instance = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
    }
}
