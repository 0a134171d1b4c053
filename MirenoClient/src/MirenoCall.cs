/*
 * Exposes a COM object, created by ProgId and reached through IDispatch, that starts a desktop
 * program or forwards a project name to a WCF service over net.tcp. Each project method builds its
 * own binding and channel factory and reads the endpoint address from this assembly's own config
 * file. It then makes one service call and disposes the factory, so nothing is shared between
 * calls.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace MirenoClient
{
    [Guid("98EAE1A1-A7CB-4B91-AECB-9D927E2EB941")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMirenoCall
    {
        /// <summary>
        /// Late-bound COM callers may cache these dispatch ids, so keep each number on its member
        /// when editing the interface.
        /// </summary>
        [DispId(1)]
        void ImportToHybris(string projectName);
        [DispId(2)]
        bool LaunchMIRENO();
        [DispId(3)]
        void ExportToQuotePro(string projectName);
        [DispId(4)]
        void ImportFromQuotePro(string projectName);

    }

    /// <summary>
    /// With no class interface generated, COM sees only the members of IMirenoCall.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("309ABC3B-F6A6-4783-96DE-DE28CD21B13C")]
    [ProgId("MirenoClient.MirenoCall")]
    public class MirenoCall : IMirenoCall
    {
        #region - Methods -
        public void ImportToHybris(string projectName)
        {
            var binding = new NetTcpBinding();

            var endpointAddress = new EndpointAddress(getServicePath("MirenoServiceUrl_TCP"));
            // Disposing the factory after the call also tears down the channel it created.
            using (var factory = new ChannelFactory<IMirenoService>(binding, endpointAddress))
            {
                IMirenoService client = factory.CreateChannel();
                // The service receives a false flag and an empty project id, so only the name
                // carries data.
                client.ImportToHybris(false, "", projectName);

            }
        }

        public void ExportToQuotePro(string projectName)
        {
            var binding = new NetTcpBinding();

            var endpointAddress = new EndpointAddress(getServicePath("MirenoServiceUrl_TCP"));
            using (var factory = new ChannelFactory<IMirenoService>(binding, endpointAddress))
            {
                IMirenoService client = factory.CreateChannel();
                client.ImportToHybris(false, "", projectName);
            }
        }

        public void ImportFromQuotePro(string projectName)
        {
            var binding = new NetTcpBinding();

            var endpointAddress = new EndpointAddress(getServicePath("MirenoServiceUrl_TCP"));
            using (var factory = new ChannelFactory<IMirenoService>(binding, endpointAddress))
            {
                IMirenoService client = factory.CreateChannel();
                client.ExportFromHybris(false, "", projectName);
            }
        }

        public bool LaunchMIRENO()
        {
            // Only the machine-level variable is read; a user-level MIRENO_PATH is ignored.
            string MIRENOPath = Environment.GetEnvironmentVariable("MIRENO_PATH", EnvironmentVariableTarget.Machine);
            bool retMIRENO = false;
            // Returns true if the process is already running or was just started, and false only
            // when it is not running and the variable is unset or empty.
            if (!IsProcessOpen("MIRENO_UI"))
            {
                if (!string.IsNullOrEmpty(MIRENOPath))
                {
                    Process.Start(MIRENOPath);
                    retMIRENO = true;
                }
            }
            else
            {
                retMIRENO = true;
            }
           
            return retMIRENO;
        }

        public bool IsProcessOpen(string processName)
        {
            // Process names are given without the ".exe" extension, and an empty result yields
            // false.
            Process[] processes = Process.GetProcessesByName(processName);

            foreach (Process process in processes)
            {
                if (process.ProcessName.Contains(processName))
                {
                    return true;
                }
            }

            return false;
        }

        public string getServicePath(string paramName)
        {
            // Passing the assembly path opens "<assembly file>.config" beside this assembly, not
            // the config of the COM host process.
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);

            var appSettings = (AppSettingsSection)configuration.GetSection("appSettings");

            // If the key is absent, the indexer returns null and reading Value throws
            // NullReferenceException.
            return appSettings.Settings[paramName].Value;
        }
        #endregion
    }
}
