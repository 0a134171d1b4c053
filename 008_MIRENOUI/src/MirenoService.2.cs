using System.ServiceModel;
using System.Windows.Forms;

namespace MIRENO_UI
{
    [ServiceContract]
    public interface IMirenoService
    {
        [OperationContract]
        void ImportToHybris(bool isNgEcat, string projectId, string projectName);
        [OperationContract]
        void ExportFromHybris(bool isNgEcat, string projectId, string projectName);
    }


    /// <summary>
    /// Lets the service locate the hosting form among Application.OpenForms by interface rather
    /// than by class.
    /// </summary>
    internal interface IServiceForm
    {
        void formRedirect(bool isNgEcat, string projectId, string projectName);
        void formRedirect(bool isNgEcat, string projectId, string projectName, bool isExportFromHybris);
    }

}
