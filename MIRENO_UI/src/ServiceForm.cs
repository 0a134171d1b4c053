/*
 * Keeps a service host for MirenoService running while this form exists and opens or reuses a
 * single hybrisTabs screen for an incoming project request. Each constructor starts the host, and
 * the optional project arguments are passed to formRedirect. The form hides itself as soon as it
 * is shown, so it stays invisible while it owns the host. formRedirect stores the project in the
 * static fields only when it opens a new screen, and the host is closed when this form closes.
 */
using System;
using System.Windows.Forms;
using MIRENO_UI;
using System.ServiceModel;

namespace MIRENO_UI
{
    public partial class ServiceForm : Form, IServiceForm
    {
        /// <summary>
        /// Null whenever no host is running; it is set by startService and cleared by startService
        /// (on a fault) or by ServiceForm_FormClosing.
        /// </summary>
        private ServiceHost MessageServiceHost = null;

        /// <summary>
        /// These static fields hold the project of the open quote screen; both paths assign them
        /// only when no screen is open.
        /// </summary>
        public static string ProjectName;
        public static string ProjectId;
        public static bool IsNgEcat;
        public static bool IsExportFromHybris;

        public ServiceForm()
        {
            InitializeComponent();
            startService();
            this.Shown += new EventHandler(ServiceForm_Shown);
        }

        /// <summary>
        /// The service is started before formRedirect, so the host is already open when the quote
        /// screen first appears.
        /// </summary>
        public ServiceForm(bool isNgEcat, string projectId, string projectName)
        {
            InitializeComponent();
            startService();
            this.Shown += new EventHandler(ServiceForm_Shown);
            formRedirect(isNgEcat, projectId, projectName);
        }

        /// <summary>
        /// At construction the field is still null, so only the first branch runs and the host is
        /// created and opened; a host given no base addresses in code.
        /// </summary>
        private void startService()
        {
            if (MessageServiceHost == null)
            {
                MessageServiceHost = new
                    ServiceHost(typeof(MirenoService), new Uri[] { });
                MessageServiceHost.Open();
            }
            else if (MessageServiceHost != null &&
                MessageServiceHost.State == CommunicationState.Faulted)
            {
                // A faulted host is closed and cleared but not reopened here; only a later call
                // with the field null creates a new one.
                MessageServiceHost.Close();
                MessageServiceHost = null;
            }
        }
        /// <summary>
        /// Check if the window is already open
        /// </summary>
        /// <param name="isNgEcat"></param>
        /// <param name="projectId"></param>
        /// <param name="projectName"></param>
        public void formRedirect(bool isNgEcat, string projectId, string projectName)
        {
            bool isWindowOpen = false;
            // Only the first hybrisTabs found is used; the loop stops there.
            foreach (Form formDetails in Application.OpenForms)
            {
                if (formDetails.GetType() == typeof(hybrisTabs))
                {
                    isWindowOpen = true;
                    if (formDetails.WindowState == FormWindowState.Minimized)
                        formDetails.WindowState = FormWindowState.Normal;
                    formDetails.Activate();
                    // The comparison ignores case, so "ABC" and "abc" count as the same project
                    // and no notice appears; a null stored name differs from any non-null name.
                    if (string.Compare(ProjectName, projectName, true) != 0)
                        MessageBox.Show("Quote Module Interface already open for Ecat Project : " + ProjectName + " ,Please close existing screen to process new project request.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    break;
                }
            }
            if (!isWindowOpen)
            {
                // An import clears the export flag so it is not carried over from an earlier
                // export; an open screen keeps its own.
                IsExportFromHybris = false;
                ProjectName = projectName;
                ProjectId = projectId;
                IsNgEcat = isNgEcat;

                // ControlBox = false removes the title-bar buttons, so the screen has no close
                // button in its title bar.
                hybrisTabs tabView = new hybrisTabs()
                {
                    StartPosition = FormStartPosition.CenterScreen,
                    ControlBox = false
                };
                tabView.Show();
            }

        }
        /// <summary>
        /// Check if the window is already open
        /// </summary>
        /// <param name="isNgEcat"></param>
        /// <param name="projectId"></param>
        /// <param name="projectName"></param>
        public void formRedirect(bool isNgEcat, string projectId, string projectName, bool isExportFromHybris)
        {
            bool isWindowOpen = false;
            foreach (Form formDetails in Application.OpenForms)
            {
                if (formDetails.GetType() == typeof(hybrisTabs))
                {
                    isWindowOpen = true;
                    if (formDetails.WindowState == FormWindowState.Minimized)
                        formDetails.WindowState = FormWindowState.Normal;
                    // Unlike the three-argument overload, this one restores a minimized screen but
                    // does not activate it.
                    if (string.Compare(ProjectName, projectName, true) != 0)
                        MessageBox.Show("Quote Module Interface already open for Ecat Project : " + ProjectName + " ,Please close existing screen to process new project request.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    break;
                }
            }
            if (!isWindowOpen)
            {
                ProjectName = projectName;
                ProjectId = projectId;
                IsNgEcat = isNgEcat;
                IsExportFromHybris = isExportFromHybris;
                hybrisTabs tabView = new hybrisTabs()
                {
                    StartPosition = FormStartPosition.CenterScreen,
                    ControlBox = false
                };
                tabView.Show();
            }
            else
            {
                // When a screen is already open, this notice is shown every time, in addition to
                // the project-specific notice when the names differ.
                MessageBox.Show("Quote Module Interface already open,Please close existing sceen to process new project request.", "Info",
              MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Closing and clearing the host here stops the service together with this form; the null
        /// check makes the handler do nothing if no host is held.
        /// </summary>
        private void ServiceForm_FormClosing(object sender,
            FormClosingEventArgs e)
        {
            if (MessageServiceHost != null)
            {
                MessageServiceHost.Close();
                MessageServiceHost = null;
            }
        }
        /// <summary>
        /// Hiding on Shown keeps the form out of sight while it holds the host.
        /// </summary>
        private void ServiceForm_Shown(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
