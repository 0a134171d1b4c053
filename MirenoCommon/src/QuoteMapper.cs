namespace Mireno.Common
{
    /// <summary>
    /// Plain record linking a project id to its e-commerce project and quote ids; every property is
    /// settable and nothing here checks that they agree.
    /// </summary>
    public class QuoteMapper
    {
        /// <summary>
        /// ProjectId
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// HybrisProjectId
        /// </summary>
        public string HybrisProjectId { get; set; }

        /// <summary>
        /// HybrisQuoteId
        /// </summary>
        public string HybrisQuoteId { get; set; }

        /// <summary>
        /// IsActive
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// IsLegacyEcat
        /// </summary>
        public bool IsLegacyEcat { get; set; }

        /// <summary>
        /// QuoteName
        /// </summary>
        public string QuoteName { get; set; }

        /// <summary>
        /// ProjectName
        /// </summary>
        public string ProjectName { get; set; }
    }
}
