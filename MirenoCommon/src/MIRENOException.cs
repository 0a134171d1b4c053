using System;
using System.Runtime.Serialization;

namespace Mireno.Common
{
    /// <summary>
    /// Base for the MIRENO exceptions below, so callers can catch all of them with one type.
    /// </summary>
    public class MIRENOException : Exception
    {
    public MIRENOException() : base() { }
    public MIRENOException(string message) : base(message) { }
    public MIRENOException(string message, Exception innerException) : base(message, innerException) { }
    /// <summary>
    /// Deserialization constructor, needed so derived types marked Serializable can be rebuilt from
    /// SerializationInfo.
    /// </summary>
    public MIRENOException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }

    /// <summary>
    /// Exception comes from MIRENO BL
    /// </summary>
    [Serializable]
    public class PMTBLException : MIRENOException
{
    /// <summary>
    /// Adds no members; the type alone tells business-layer failures apart from the others.
    /// </summary>
    public PMTBLException() : base() { }
    public PMTBLException(string message) : base(message) { }
    public PMTBLException(string message, Exception innerException) : base(message, innerException) { }
    public PMTBLException(SerializationInfo info, StreamingContext context) : base(info, context) { }
}

    /// <summary>
    /// Raised for legacy eCat failures; the type alone tells them apart from the other MIRENO
    /// exceptions.
    /// </summary>
    [Serializable]
    public class LegacyECatException : MIRENOException
    {
        public LegacyECatException() : base() { }

        public LegacyECatException(string message) : base(message) { }

        public LegacyECatException(string message, Exception innerException) : base(message, innerException) { }

        public LegacyECatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Exception comes with MIRENO DB operation
    /// </summary>
    [Serializable]
    public class MirenoDbException : MIRENOException
{
    /// <summary>
    /// Thrown for database failures; pass the driver error as innerException to keep its details.
    /// </summary>
    public MirenoDbException() : base() { }
    public MirenoDbException(string message) : base(message) { }
    public MirenoDbException(string message, Exception innerException) : base(message, innerException)
    {
    }
    public MirenoDbException(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
}
