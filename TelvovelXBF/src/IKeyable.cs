using System;

namespace Telvovel.XBF
{
    /// <summary>
    /// The key only has to be unique among objects in memory, not when persisted.
    /// </summary>
    public interface IKeyable
    {
        /// <summary>
        /// Defines a unique identifier for the object in memory (after retrieval)
        /// </summary>
        String Key { get; }
    }
}
