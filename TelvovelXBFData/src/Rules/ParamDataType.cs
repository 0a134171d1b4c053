/*
 * Enums for the rules layer: parameter data types, tag load outcomes, session lock kinds and rules
 * lifecycle states, each with explicit values starting at 0.
 */
using System;

namespace Telvovel.XBF.Rules
{
    public enum ParamDataType
    {
        String = 0,
        Int = 1,
        Double = 2,
        Boolean = 3,
        DateTime = 4
    }
    /// <summary>
    /// Declared with no access modifier, so it is internal.
    /// </summary>
    enum TagLoadMethod
    {
        LoadFailed = 0,
        LoadedAlready = 1,
        LoadFromXML = 2,
        LoadFromStream = 3,
        LoadWithoutTag = 4
    }
    internal enum RulesSessionLock
    {
        None = 0,
        Internal = 1,
        External = 2,
    }
    public enum RulesState
    {
        Unloaded = 0,
        LibraryLoaded = 1,
        Created = 2,
        Prepared = 3,
        Initialized = 4
    }
}
