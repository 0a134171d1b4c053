using System.ServiceModel;
using System.Windows.Forms;

namespace MIRENO_UI
{
    // Create a 'SERVICE CONTRACT'.
    [ServiceContract]
    public interface IMirenoService
    // NOTE : This interface contain the method which we can trigger from another program.
    {
        // Create 'Method' under the contract.
        [OperationContract]
        void ImportToHybris(bool isNgEcat, string projectId, string projectName);
        [OperationContract]
        void ExportFromHybris(bool isNgEcat, string projectId, string projectName);
    }

    // Create a class which implements that service contract.
    /// <summary>
    /// The host is opened on the UI thread from a form constructor, so operations are dispatched
    /// onto that thread, as reading Application.OpenForms and opening forms require.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = true)]
    public class MirenoService : IMirenoService
    {
        /// <summary>
        /// With UseSynchronizationContext, calls run on the context captured when the host opened;
        /// the form call below is still invoked on the form's own thread.
        /// </summary>
        public void ExportFromHybris(bool isNgEcat, string projectId, string projectName)
        {
            try
            {
                IServiceForm currentForm = null;
                // The first open form implementing IServiceForm receives the call. If none is
                // open, currentForm stays null and the call throws.
                foreach (Form open in Application.OpenForms)
                {
                    currentForm = open as IServiceForm;

                    if (currentForm != null)
                        break;
                }               
                // Mono's host ignores UseSynchronizationContext, so the call is handed to the
                // form's UI thread here; on that thread already, Invoke runs it directly.
                ((Form)currentForm).Invoke(new System.Action(() => currentForm.formRedirect(isNgEcat, projectId, projectName, true)));
            }
            catch (System.Exception e)
            {
                // Only the message reaches the caller as a fault. The exception type and stack
                // trace are not sent.
                throw new FaultException(e.Message);
            }
        }
        public void ImportToHybris(bool isNgEcat, string projectId, string projectName)
        {

            try
            {
                IServiceForm currentForm = null;
                foreach (Form open in Application.OpenForms)
                {
                    currentForm = open as IServiceForm;

                    if (currentForm != null)
                        break;
                }
                // Import uses the overload without the export flag.
                ((Form)currentForm).Invoke(new System.Action(() => currentForm.formRedirect(isNgEcat, projectId, projectName)));
            }
            catch (System.Exception e)
            {
                throw new FaultException(e.Message);
            }
        }
    }
}
