/*
 * Declares the operations a caller of the service can use: reading the tags of a project, building
 * quote XML from selected tags, and reading, checking, updating and removing the mapping between a
 * project and a commerce quote.
 */
using System.Collections.Generic;
using Mireno.Common;
using MIRENO.Model.UI;

namespace MIRENO
{
    public interface IService
    {
        TagEntityList GetTags(string projectName, string projectId);

        TagEntityList GetTags(string projectName, string ProjectID, ref bool IsXrProject);

        HybrisEntity GetHybrisXmlByTags(string projectName, List<TagEntity> tags, string sHybrisProjectId, string sHybrisQuoteId);

        QuoteMapper GetQuoteMappingByProjectId(string ProjectID, string ProjectName);

        bool IsProjectMappedQ(string ProjectID, string ProjectName);

        bool IsQuoteMappedQ(string HybrisQuoteId);

        void RemoveQuoteMapping(string HybrisQuoteId, string ProjectID, string ProjectName);

        void QuoteMappingUpdate(string HybrisProjectId, string HybrisQuoteId, string ProjectId, bool IsActive, string QuoteName, string ProjectName);
    }
}
