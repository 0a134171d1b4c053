using System.Collections.Generic;
using System.Xml.Serialization;

namespace HybrisConnect.Model
{
    /// <summary>
    /// The access token that every commerce call carries; shared by all HybrisService instances.
    /// </summary>
    public static class Token
    {
        public static string HybrisToken { get; set; }
    }

    /// <summary>
    /// The token reply (JSON).
    /// </summary>
    public class Rootobject
    {
        public string access_token { get; set; }
    }

    /// <summary>
    /// The error body of a 401 or 400 reply (XML).
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class errorList
    {
        public errorListErrors errors { get; set; }
    }

    public class errorListErrors
    {
        public string type { get; set; }

        public string message { get; set; }
    }

    /// <summary>
    /// The error body of a 403 reply (JSON).
    /// </summary>
    public class ForbiddenError
    {
        public List<Error> errors { get; set; }
    }

    public class Error
    {
        public string message { get; set; }
    }
}
