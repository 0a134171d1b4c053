/*
 * Integration tests for the XBF framework layer, built around one sample tag document. They check
 * that tag XML round-trips through TagXBDom and TagLocation, including XmlSerializer, and that
 * XBFrameworkProxy lists a project's tags. They check SAP XML rendering after writing repository,
 * schema and GUI map files. They also run a full PrimusRules load, change and persist cycle
 * against an SQLite session database reached over ODBC, with settings stored in the registry. The
 * tests write files beside the test assembly, under the working folder and in the temp folder, and
 * write a key under HKLM.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using Telvovel.XBF.Data;
using Telvovel.XBF.Rules;
using Telvovel.XBF.Xml;
using Xunit;

namespace Telvovel.XBF.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Full name of the colour parameter; it serves both as an Element's FullName and as a
        /// TagLocation path.
        /// </summary>
        const string Color = "Parameters.Public.ctlConfigure.sColor";

        /// <summary>
        /// One TAG with ID 7, product T1, session S1 and a Rules block for the given BTL name,
        /// holding colour Red and model K2.
        /// </summary>
        static XElement Tag(string btl) => XElement.Parse(
            "<TAGS><TAG><lTagID>7</lTagID><TagName>AHU-1</TagName><ProdName>T1</ProdName><L3Rules><Project><Application><System><Product>" +
            "<Rules BTLName='" + btl + "' SessionID='S1'><Group FullName='Parameters.Public.ctlConfigure'>" +
            "<Element FullName='" + Color + "' Value='Red' /><Element FullName='Parameters.Public.ctlConfigure.sModel' Value='K2' />" +
            "</Group></Rules></Product></System></Application></Project></L3Rules></TAG></TAGS>");

        [Fact]
        public void TagXml_round_trip_is_unchanged_and_keeps_a_changed_parameter()
        {
            var xml = Tag("Unit.btl").ToString();
            var tag = new TagXBDom(xml);

            // Parsing and then writing the tag out again must give exactly the same string.
            Assert.Equal(xml, tag.TagsElement.ToString());
            Assert.Equal("Red", tag.GetElementRulesParam(Color).Attribute("Value").Value);

            // The change is read back from a fresh parse of the written XML, so it must be in the
            // document itself and not just in the object.
            new TagLocation(Color).SetValue(tag, "Blue");
            Assert.Equal("Blue", new TagLocation(Color).GetValue(new TagXBDom(tag.TagsElement.ToString())));

            // A location kept in settings XML is read back with its attribute name.
            var serializer = new XmlSerializer(typeof(TagLocation));
            var text = new StringWriter();
            // The two-argument form pairs a path with an attribute name; after a serializer round
            // trip it still reads BTLName, giving "Unit.btl".
            serializer.Serialize(text, new TagLocation("./TAG/L3Rules/Project/Application/System/Product/Rules", "BTLName"));
            Assert.Equal("Unit.btl", ((TagLocation)serializer.Deserialize(new StringReader(text.ToString()))).GetValue(tag));
        }

        [Fact]
        public void GetTagList_returns_the_projects_tags_from_the_framework()
        {
            using (var proxy = new XBFrameworkProxy("test-tool"))
            {
                var project = proxy.Framework.AddProject("Plant Room A");
                proxy.Framework.AddTag(project, "120100", "AHU-1");
                proxy.Framework.AddTag(project, "130200", "CH-2");
                proxy.Framework.AddProject("Other");

                XElement all = proxy.GetTagList("Plant Room A");
                // Tags come back in the order they were added; the second overload narrows the
                // list to tag number 130200.
                Assert.Equal(new[] { "AHU-1", "CH-2" }, all.Elements("TAG").Select(t => (string)t.Element("Name")));
                Assert.Equal("CH-2", (string)proxy.GetTagList("Plant Room A", "130200").Element("TAG").Element("Name"));
            }
        }

        [Fact]
        public void SAPXmlRenderer_renders_the_tags_mapped_characteristics()
        {
            string bin = Path.GetDirectoryName(typeof(Repository).Assembly.Location);
            // The schema accepts any Repository content and fixes schemaVersion at 2; the
            // repository then declares builder T1 with SAP XML generation turned on.
            File.WriteAllText(Path.Combine(bin, "RepositorySchema.xsd"), "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Repository'><xs:complexType>" +
                "<xs:sequence><xs:any processContents='skip' minOccurs='0' maxOccurs='unbounded'/></xs:sequence><xs:attribute name='schemaVersion' type='xs:int' fixed='2'/></xs:complexType></xs:element></xs:schema>");
            File.WriteAllText(Path.Combine(bin, "Repository.xml"), "<Repository><Builders><Builder pdsg='T1' name='Test' generateSAPXML='true'><Calculations/><TagProperties/></Builder></Builders></Repository>");
            using (var proxy = new XBFrameworkProxy("sap-test"))
            {
                proxy.Framework.BinPath = "bin"; // relative, so the builder folder E20-II/T1/CODE lies under the working folder
                string code = proxy.GetBuilderBinPath("T1");
                Directory.CreateDirectory(code);
                // The SapConfig form names the parameter that holds the model; each Control maps a
                // parameter to a SAP characteristic name for the listed models, with COLOR set for
                // K1 and K2 and X only for K9.
                File.WriteAllText(Path.Combine(code, "T1GUI.xml"), "<GUI><Forms><Form Name='SapConfig' FullName='Parameters.Public.ctlConfigure.sModel'/>" +
                    "<Form Name='ctlConfigure'><Control FullName='" + Color + "' SapName='COLOR' Models='K1,K2'/><Control FullName='X' SapName='X' Models='K9'/></Form></Forms></GUI>");
                using (Repository.Open(proxy))
                {
                    // Render is found by type name on the assembly and called as a static method
                    // with a null target.
                    var render = typeof(Repository).Assembly.GetType("Telvovel.XBF.Data.SAPXmlRenderer").GetMethod("Render");
                    var inst = ((XElement)render.Invoke(null, new object[] { new TagXBDom(Tag("Unit.btl")) })).Element("CONFIGURATION").Element("INST");

                    // The tag's model K2 becomes OBJ_KEY, and only COLOR is rendered, since X is
                    // mapped for K9 alone.
                    Assert.Equal("K2", (string)inst.Attribute("OBJ_KEY"));
                    Assert.Equal(new[] { "COLOR=Red" }, inst.Element("CSTICS").Elements("CSTIC").Select(c => c.Attribute("CHARC").Value + "=" + c.Attribute("VALUE").Value));
                }
            }
        }

        [Fact]
        public void A_parameter_change_through_PrimusRules_reaches_the_configuration_and_the_tag_xml()
        {
            // The configurator's registry entry names the library and the session database's DSN; the
            // session database is SQLite through unixODBC, with a user DSN file written here.
            string dir = Path.Combine(Path.GetTempPath(), "mireno-rules-" + Guid.NewGuid().ToString("N"));
            // A GUID in the folder name keeps each run's files apart.
            Directory.CreateDirectory(dir);
            string btl = Path.Combine(dir, "Unit.btl"), db = Path.Combine(dir, "session.db");
            // BTL lines are name=value, with an optional :type suffix; its model K1 differs from
            // the tag's K2.
            File.WriteAllLines(btl, new[] { Color + "=Red", "Parameters.Public.ctlConfigure.sModel=K1", "Parameters.Switches.bLoadingTagFromXML:boolean=false" });
            File.WriteAllText(Path.Combine(dir, "odbc.ini"), "[MirenoSession]\nDriver=SQLite3\nDatabase=" + db + "\n");
            // ODBCINI points unixODBC at the DSN file written above.
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(dir, "odbc.ini"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"software\Telvovel Corp.\Configurator\Unit"))
            {
                key.SetValue("BTLPath", btl);
                key.SetValue("ODBC", "MirenoSession");
            }
            // Each call opens its own connection and returns the first column of the first row.
            Func<string, object> session = sql => { using (var cnn = new OdbcConnection("DSN=MirenoSession")) { cnn.Open(); return new OdbcCommand(sql, cnn).ExecuteScalar(); } };
            session("CREATE TABLE SelectedAccessory (SessionID TEXT, Item TEXT)");
            // Three rows for sessions S1, 1 and S2; after loading, only S2 remains, as checked
            // below.
            session("INSERT INTO SelectedAccessory VALUES ('S1','a'),('1','b'),('S2','c')");

            // A parameter built without a value takes its first one.
            var flag = new PrimusParameter("Parameters.Switches.bLoadingTagFromXML", ParamDataType.Boolean);
            flag.Value = true;
            Assert.True(flag.Value);

            // The configuration wraps the tag XML, whose colour is Red.
            var config = new TagXMLXBuilderConfiguration(Tag("Unit.btl"));
            using (var rules = new PrimusRules(true))
            {
                rules.LoadConfigurator(config);
                Assert.Equal("Red", rules.GetParameterValue(Color));
                Assert.Equal("S2", session("SELECT group_concat(SessionID) FROM SelectedAccessory"));

                rules.SetValue(Color, "Blue");
                // Persisting writes the rules' values back into the configuration, which is then
                // serialized and parsed again.
                rules.PersistConfiguration(config);
                Assert.Equal("Blue", rules.GetParameterValue(Color));
            }
            var saved = new TagXBDom(config.ToString());
            Assert.Equal("Blue", new TagLocation(Color).GetValue(saved));
            // The model stays K2 from the tag, not K1 from the BTL file.
            Assert.Equal("K2", new TagLocation("Parameters.Public.ctlConfigure.sModel").GetValue(saved));
        }
    }
}
