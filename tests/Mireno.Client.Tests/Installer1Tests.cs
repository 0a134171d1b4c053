using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Xml;
using CustomInstall;
using Microsoft.Win32;
using Xunit;

public class Installer1Tests
{
    [Fact]
    public void Install_updates_MIRENO_UI_config_in_TARGETDIR()
    {
        var dir = Path.Combine(Path.GetTempPath(), "mireno-install-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        var config = Path.Combine(dir, "MIRENO_UI.exe.config");
        File.WriteAllText(config,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
            "<add key=\"HybrisServiceUrl\" value=\"http://localhost:8080/\" />" +
            "<add key=\"Other\" value=\"kept\" />" +
            "</appSettings></configuration>");
        // Install runs whole under Mono: the ACL steps skip the absent "...\DB" folders and the
        // registry step writes to Mono's file-backed registry, so that key is removed afterwards.
        bool hadKey = Registry.ClassesRoot.OpenSubKey("MIRENO") != null;
        // The ACL step on an existing database file has no Mono implementation, so the database
        // the other tests use is set aside while Install runs.
        var db = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\DB\PMTDB.db";
        bool hadDb = File.Exists(db);
        if (hadDb) File.Move(db, db + ".aside");
        try
        {
            // TARGETDIR as the setup passes it: the folder with a trailing separator.
            var installer = new Installer1 { Context = new InstallContext() };
            installer.Context.Parameters["TARGETDIR"] = dir + Path.DirectorySeparatorChar;
            installer.Install(new Hashtable());

            var doc = new XmlDocument();
            doc.Load(config);
            Assert.Equal("https://quotes.example/", Value(doc, "HybrisServiceUrl"));
            Assert.Equal("https://docs.example/updates/version.txt", Value(doc, "VersionCheckingURL"));
            Assert.Equal("kept", Value(doc, "Other"));
        }
        finally
        {
            Directory.Delete(dir, true);
            if (hadDb) File.Move(db + ".aside", db);
            if (!hadKey) Registry.ClassesRoot.DeleteSubKeyTree("MIRENO", false);
        }
    }

    static string Value(XmlDocument doc, string key) =>
        doc.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']/@value")?.Value;
}
