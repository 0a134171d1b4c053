using Mireno.Common;
using System;
using System.Linq;
using System.Windows.Forms;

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
            if (args != null)
            {
                LogHelper.WriteDebugLog("Parameters count received from ECAT,  " + args.Length);
                if (args.Length > 0)
                {
                    for(int i=0;i< args.Length;i++)
                    {
                        LogHelper.WriteDebugLog("Received Parameters:" + i + "=" + args[i]);
                    }
                }
                else if(args.Length == 0)
                {
                    LogHelper.WriteDebugLog("No Parameters received from ECAT ");
                }
            }
            else
            {
                LogHelper.WriteDebugLog("No Parameters received from ECAT ");
            }

            if (args == null)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new ServiceForm());
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Only a single argument opens a quote screen at startup; any other count just
                // starts the hidden service window.
                if (args.Length == 1)
                {
                    // The first four characters are dropped and the rest is split on commas into
                    // flag, project id and URL-encoded name, e.g. "abcdtrue,42,Big%20Job" gives
                    // true, "42" and "Big Job". The name is decoded after the split, so commas
                    // inside it must arrive as %2C.
                    var paramArray = args[0].Substring(4).Split(new char[] { ',' });
                    bool isNgEcat = Convert.ToBoolean(paramArray[0]);
                    string projectId = paramArray[1];
                    string projectName = System.Web.HttpUtility.UrlDecode(paramArray[2]);
                    LogHelper.WriteDebugLog("Parameters Passed to MIRENO--isNgEcat:" + isNgEcat + "/projectId:" + projectId + "/projectName:" + projectName);
                    Application.Run(new ServiceForm(isNgEcat, projectId, projectName));
                }
                else
                {
                    Application.Run(new ServiceForm());
                }
            }

        }
    }
}
