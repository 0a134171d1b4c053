namespace Telvovel.XBF
{
    /// <summary>
    /// This static class defines the unique tool IDs used to identify applications in XBTools
    /// </summary>
    public static class XBToolID
    {
        public const string TagGrid = "GRD10";
        public const string ProjectManagementTool = "MIRENO11";
        public const string ToolManager = "XBTM10";
        public const string ReportManager = "RMB11";
    }
}
