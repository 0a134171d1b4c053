/*
 * Starts the application by logging each command-line argument and then running a ServiceForm.
 * With exactly one argument, it enables TLS 1.2, parses a comma-separated flag, project id and
 * URL-encoded project name, and passes them to the form. Otherwise the form starts without a
 * project.
 */
using Mireno.Common;
using System;
using System.Net;
using System.Windows.Forms;
using System.Web;
using System.ServiceModel;


namespace MIRENO_UI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Code to debug parameters received from ECAT
            if (args != null)
            {
                LogHelper.WriteDebugLog("Parameters count received from ECAT,  " + args.Length);
                if (args.Length > 0)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        LogHelper.WriteDebugLog("Received Parameters:" + i + "=" + args[i]);
                    }
                }
                else if (args.Length == 0)
                {
                    LogHelper.WriteDebugLog("No Parameters received from ECAT ");
                }
            }
            else
            {
                LogHelper.WriteDebugLog("No Parameters received from ECAT ");
            }

            // Check for passed parameters----------------------------------------
            if (args != null)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Any other count, including zero, starts the form without project data.
                if (args.Length == 1)
                {
                    // Set before the form runs, so later ServicePointManager connections use TLS
                    // 1.2 only.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    // The first four characters are dropped unread, and a shorter argument throws.
                    // For example, "xxxxtrue,42,My%20Proj" becomes "true,42,My%20Proj".
                    string paramText = args[0].Substring(4);
                    string[] paramValueArray = paramText.Split(',');

                    // Text other than "true" or "false" throws FormatException, and fewer than
                    // three parts throw IndexOutOfRangeException.
                    bool isNgEcatBool = Convert.ToBoolean(paramValueArray[0]);
                    string projectIdStrg = paramValueArray[1];
                    // Only the name is decoded, so "My%20Proj" becomes "My Proj".
                    string projectNameStrg = HttpUtility.UrlDecode(paramValueArray[2]);

                    LogHelper.WriteDebugLog("Parameters Passed to MIRENO--isNgEcat:" + isNgEcatBool + "/projectId:" + projectIdStrg + "/projectName:" + projectNameStrg);
                    Application.Run(new ServiceForm(isNgEcatBool, projectIdStrg, projectNameStrg));
                }
                else
                    Application.Run(new ServiceForm());
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // This matches the zero-argument path above.
                Application.Run(new ServiceForm());
            }
        }
    }
}
