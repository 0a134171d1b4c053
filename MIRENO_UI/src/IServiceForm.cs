/*
 * Implemented by a form so that service calls can redirect it to a project.
 */
namespace MIRENO_UI
{
    interface IServiceForm
    {
        void formRedirect(bool isNgEcat, string projectId, string projectName);
        void formRedirect(bool isNgEcat, string projectId, string projectName, bool isExportFromHybris);
    }
}
