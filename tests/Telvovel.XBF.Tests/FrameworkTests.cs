using System.Linq;
using System.Xml.Linq;
using Telvovel.XBF;
using Telvovel.XBF.Xml;
using Xunit;

namespace Telvovel.XBF.Tests
{
    public class FrameworkTests
    {
        const string Brand = "Parameters.Public.Session.sBrand";

        [Fact]
        public void TagXml_round_trip_keeps_a_changed_parameter()
        {
            var xml = "<TAGS><TAG><lTagID>7</lTagID><TagName>AHU-1</TagName><L3Rules><Project><Application><System><Product><Rules><Group>" +
                      "<Element FullName=\"" + Brand + "\" Value=\"A\" /></Group></Rules></Product></System></Application></Project></L3Rules></TAG></TAGS>";
            var tag = new TagXBDom(xml);
            var brand = new TagLocation(Brand);
            Assert.Equal("A", brand.GetValue(tag));

            brand.SetValue(tag, "B");
            var reloaded = new TagXBDom(tag.TagsElement.ToString());
            Assert.Equal("B", brand.GetValue(reloaded));
            Assert.Equal("AHU-1", (string)reloaded.TagElement.Element("TagName"));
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
                Assert.Equal(new[] { "AHU-1", "CH-2" }, all.Elements("TAG").Select(t => (string)t.Element("Name")));
                Assert.Equal("CH-2", (string)proxy.GetTagList("Plant Room A", "130200").Element("TAG").Element("Name"));
            }
        }
    }
}
