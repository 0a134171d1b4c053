/*
 * Prepares the machine during setup. Install grants write and modify access on two existing common
 * application data folders and one database file, registers a URL protocol key under the classes
 * root, and then points two app settings in the installed config file at fixed service addresses.
 * Registry and config steps read the TARGETDIR parameter from the installer context. Uninstall
 * removes the protocol key. Commit and Rollback only defer to the base class.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Xml;

namespace CustomInstall
{
    [RunInstaller(true)]
    public partial class Installer1 : Installer
    {
        /// <summary>
        /// The installer runtime finds this class through RunInstaller(true) and creates it with
        /// this constructor.
        /// </summary>
        public Installer1()
        {
            InitializeComponent();
        }

        [SecurityPermission(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            // All three paths sit under the machine-wide common application data folder, so the
            // permissions below cover every user rather than just the installing account.
            string mirenoDirPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\DB";
            string mirenoLogPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PMTLOGS";
            string pmtdbPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\DB\PMTDB.db";

            // Both principals are built from well-known SID types, so no account name lookup is
            // needed. The second one uses BuiltinDomainSid, whatever its variable name says.
            SecurityIdentifier user = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            SecurityIdentifier everyOne = new SecurityIdentifier(WellKnownSidType.BuiltinDomainSid, null);
            // Eight rules follow, covering two principals, two rights (Modify and Write) and two
            // inheritance flags. ObjectInherit carries a rule to files in the folder and
            // ContainerInherit carries it to subfolders, while PropagationFlags.None also applies
            // it to the folder itself.
            FileSystemAccessRule userDFAR = new FileSystemAccessRule(user, FileSystemRights.Modify, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule userDNAR = new FileSystemAccessRule(user, FileSystemRights.Modify, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule userFFAR = new FileSystemAccessRule(user, FileSystemRights.Write, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule userFNAR = new FileSystemAccessRule(user, FileSystemRights.Write, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule everyoneDFAR = new FileSystemAccessRule(everyOne, FileSystemRights.Modify, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule everyoneDNAR = new FileSystemAccessRule(everyOne, FileSystemRights.Modify, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule everyoneFFAR = new FileSystemAccessRule(everyOne, FileSystemRights.Write, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule everyoneFNAR = new FileSystemAccessRule(everyOne, FileSystemRights.Write, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
            // The folder is only updated if it already exists; this method never creates it, so a
            // missing folder is silently skipped.
            if (!string.IsNullOrEmpty(mirenoDirPath) && Directory.Exists(mirenoDirPath))
            {
                // The current ACL is read, extended and written back, so existing entries are kept
                // and the new rules are merged in.
                DirectorySecurity mirenoDS = Directory.GetAccessControl(mirenoDirPath);
                mirenoDS.AddAccessRule(userDFAR);
                mirenoDS.AddAccessRule(userDNAR);
                mirenoDS.AddAccessRule(userFFAR);
                mirenoDS.AddAccessRule(userFNAR);
                mirenoDS.AddAccessRule(everyoneDFAR);
                mirenoDS.AddAccessRule(everyoneDNAR);
                mirenoDS.AddAccessRule(everyoneFFAR);
                mirenoDS.AddAccessRule(everyoneFNAR);
                Directory.SetAccessControl(mirenoDirPath, mirenoDS);
            }

            if (!string.IsNullOrEmpty(mirenoLogPath) && Directory.Exists(mirenoLogPath))
            {
                DirectorySecurity mirenoLogDS = Directory.GetAccessControl(mirenoLogPath);
                mirenoLogDS.AddAccessRule(userDFAR);
                mirenoLogDS.AddAccessRule(userDNAR);
                mirenoLogDS.AddAccessRule(userFFAR);
                mirenoLogDS.AddAccessRule(userFNAR);
                mirenoLogDS.AddAccessRule(everyoneDFAR);
                mirenoLogDS.AddAccessRule(everyoneDNAR);
                mirenoLogDS.AddAccessRule(everyoneFFAR);
                mirenoLogDS.AddAccessRule(everyoneFNAR);
                Directory.SetAccessControl(mirenoLogPath, mirenoLogDS);
            }

            // A file cannot pass rules on, so these rules use InheritanceFlags.None and grant
            // access only to the authenticated users principal, not the second one.
            if (!string.IsNullOrEmpty(pmtdbPath) && File.Exists(pmtdbPath))
            {
                FileSystemAccessRule userFAR = new FileSystemAccessRule(user, FileSystemRights.Modify, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
                FileSystemAccessRule userFWR = new FileSystemAccessRule(user, FileSystemRights.Write, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow);
                FileSecurity mirenoDS = File.GetAccessControl(pmtdbPath);
                mirenoDS.AddAccessRule(userFAR);
                mirenoDS.AddAccessRule(userFWR);
                File.SetAccessControl(pmtdbPath, mirenoDS);
            }

            // Runs outside any try block. A registry failure, or a missing TARGETDIR parameter,
            // throws out of Install and fails the setup, while config errors below are swallowed.
            AddNgEcatRegistry();

            // Updating Service URLs to production in config file
            try
            {
                UpdateConfigFile();
            }
            catch (System.Exception)
            {
                /// we are doing this just in case, if fails it won't be a issue
            }

            // Called last, so the base Install is skipped whenever an earlier step throws.
            base.Install(stateSaver);
        }

        /// <summary>
        /// Passes straight to the base. Nothing here touches the ACLs, the registry key or the
        /// config file.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            // The single-argument DeleteSubKeyTree throws ArgumentException when the key is
            // absent, and in that case base.Uninstall is not reached.
            Registry.ClassesRoot.DeleteSubKeyTree("MIRENO");
            base.Uninstall(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        /// <summary>
        /// Writing under the classes root needs administrator rights, which the installer process
        /// is expected to hold.
        /// </summary>
        private void AddNgEcatRegistry()
        {
            // CreateSubKey opens the key if it already exists, so a reinstall overwrites these
            // values rather than failing.
            using (var key = Registry.ClassesRoot.CreateSubKey("MIRENO"))
            {
                key.SetValue("", @"""URL:MIRENO Protocol""");
                // An empty "URL Protocol" value, together with the shell\open\command subkey, is
                // what makes Windows treat this key as a URL scheme handler.
                key.SetValue("URL Protocol", "");

                var subKey = key.CreateSubKey("DefaultIcon");
                subKey.SetValue("", @""",1""");
                var sub2Key = key.CreateSubKey("shell");
                sub2Key.SetValue("", "open");
                var sub3key = sub2Key.CreateSubKey("open");

                var sub4key = sub3key.CreateSubKey("command");
                // Context.Parameters returns null for an unknown key, so ToString throws if
                // TARGETDIR was not passed.
                var targetDir = Context.Parameters["TARGETDIR"].ToString();
                sub4key.SetValue("", "\"" + targetDir + "\" \"%1\" ");
                // Only the outer key is in the using block, so the subkeys are closed here by
                // hand.
                subKey.Dispose();
                sub2Key.Dispose();
                sub3key.Dispose();
                sub4key.Dispose();
            }
        }

        private void UpdateConfigFile()
        {
            string configPath = Path.Combine(Path.GetDirectoryName(Context.Parameters["TARGETDIR"].ToString()), "MIRENO_UI.exe.config");
            if (File.Exists(configPath))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configPath);
                // The absolute XPath matches only when the root element is named configuration.
                // Otherwise nothing is changed or saved.
                XmlNode configtNode = doc.DocumentElement.SelectSingleNode("/configuration");
                if (configtNode != null)
                {
                    configtNode = configtNode.SelectSingleNode("appSettings");
                    if (configtNode != null)
                    {
                        var nodeList = configtNode?.SelectNodes("add");
                        if (nodeList != null)
                        {
                            var VersionCheckingURLNode = false;
                            var HybrisServiceUrlNode = false;
                            // Every add element whose key matches is overwritten, including
                            // duplicates. A matching element with no value attribute causes a
                            // NullReferenceException, which the caller swallows, and the file is
                            // then left unsaved.
                            foreach (XmlNode node in nodeList)
                            {
                                if(node.Attributes?.GetNamedItem("key")?.Value == "VersionCheckingURL")
                                {
                                    VersionCheckingURLNode = true;
                                    node.Attributes.GetNamedItem("value").Value = "https://docs.example/updates/version.txt";
                                }else if(node.Attributes?.GetNamedItem("key")?.Value == "HybrisServiceUrl")
                                {
                                    HybrisServiceUrlNode = true;
                                    node.Attributes.GetNamedItem("value").Value = "https://quotes.example/";
                                }
                            }

                            // The flags record whether a key was found. Each missing key is
                            // appended as a new add element, so after a successful run both
                            // settings exist exactly once unless duplicates were already present.
                            if (!VersionCheckingURLNode)
                            {
                                // create a versionChekcin url node
                                var versionCheckNode = doc.CreateElement("add");
                                versionCheckNode.SetAttribute("key", "VersionCheckingURL");
                                versionCheckNode.SetAttribute("value", "https://docs.example/updates/version.txt");
                                configtNode.AppendChild(versionCheckNode);
                            }

                            if (!HybrisServiceUrlNode)
                            {
                                // create a hybris service url node
                                var hybrisNode = doc.CreateElement("add");
                                hybrisNode.SetAttribute("key", "HybrisServiceUrl");
                                hybrisNode.SetAttribute("value", "https://quotes.example/");
                                configtNode.AppendChild(hybrisNode);
                            }
                            // Saving happens only when appSettings was found, so a config file
                            // without that section stays untouched.
                            doc.Save(configPath);
                        }
                    }
                }
            }
        }
    }
}
