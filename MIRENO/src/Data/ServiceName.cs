/*
 * Holds the relative paths of the catalog web service endpoints; the three paths containing {0}
 * must be formatted with an id before being passed as serviceName.
 */
using MIRENO.NgModel;
using Mireno.Common;
using System.Security.Cryptography;

namespace MIRENO.Data
{
    static class ServiceName
    {
        internal const string GetAllProjectList = "Project/GetAllProjectList";
        internal const string GetTagList = "Tag/GetTagListEx?projectId={0}";      
        internal const string GetTagInformation = "Tag/GetTagInformation?tagId={0}";
        internal const string GetTagConfiguration = "Tag/GetTagConfiguration?tagId={0}";
        internal const string SendTagsXmlHybrisFormat = "IntegrationAPI/GetSAPXML";

    }
}
