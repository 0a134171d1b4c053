/*
 * Checks MIRENO.Service.GetTags and GetHybrisXmlByTags on fixed catalogue data. A service built
 * with true reads the NgEcat catalogue by project id, and one built with false reads the legacy
 * catalogue by project name. It also checks which exception each back end raises for an unknown
 * project.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MIRENO.Model.UI;
using Mireno.Common;
using Xunit;

public class TagTests
{
    /// <summary>
    /// NgProject is the NgEcat id passed next to the project name. Legacy is a name only, and its
    /// id comes from Utility.GetGuid.
    /// </summary>
    const string NgProject = "78e0f8fb-0f3a-40e4-9c60-7530841b052d", Legacy = "Plant Room A";

    [Fact]
    public void NgEcat_tags_and_their_xml()
    {
        var service = new MIRENO.Service(true);
        var tags = service.GetTags("Harbour Office Tower", NgProject).TAG;
        // Only the stand-in's SAP-supported tags, sorted by name; Status 1 gives code "0".
        Assert.Equal(new[] { "AHU-01", "CH-01" }, tags.Select(t => t.TagName));
        // ValidForImport codes follow the name order of the tags above.
        Assert.Equal(new[] { "1", "0" }, tags.Select(t => t.ValidForImport));

        var xml = service.GetHybrisXmlByTags("Harbour Office Tower", tags, "HP-1", "HQ-1");
        // ECAT_PROJECTID echoes the NgEcat id given to GetTags.
        Assert.Equal(("HP-1", "HQ-1", NgProject), (xml.HYBRIS_ID, xml.ATTRIBUTES_LIST.JOB.HYBRIS_ID, xml.ATTRIBUTES_LIST.JOB.ECAT_PROJECTID));
        Assert.Equal(tags.Select(t => t.TAGID.ToString()), xml.TAGS.Select(t => t.ECAT_TAGID));
        Assert.Equal("2024-03-02T14:05:00", xml.TAGS[0].LAST_MODIFIED);
        var units = xml.TAGS.Select(t => t.BASEUNITS.Single().ATTRIBUTES_LIST).ToArray();
        // The second tag has no CFM value and gives an empty string.
        Assert.Equal(new[] { "12001", "" }, units.Select(u => u.CFM));
        Assert.Equal(new[] { "0", "1" }, units.Select(u => u.ETO.Value));
    }

    [Fact]
    public void Legacy_tags_and_their_xml()
    {
        var service = new MIRENO.Service(false);
        // DOC-1 is no DATATYPE 0 tag; XR-3 is kept with code "0" here and left out by the ref overload.
        var all = service.GetTags(Legacy, null).TAG;
        Assert.Equal(new[] { "AHU-1", "CH-2", "XR-3" }, all.Select(t => t.TagName));
        Assert.Equal(new[] { "0", "2", "0" }, all.Select(t => t.ValidForImport));
        // The tag list is written and read back as XML.
        var serializer = new XmlSerializer(typeof(TagEntityList));
        var text = new StringWriter();
        serializer.Serialize(text, new TagEntityList { TAG = all });
        var read = (TagEntityList)serializer.Deserialize(new StringReader(text.ToString()));
        Assert.Equal(new[] { "0", "2", "0" }, read.TAG.Select(t => t.ValidForImport));
        bool isXr = false;
        // The ref overload drops XR-3 and reports through isXr that such a tag was present.
        var tags = service.GetTags(Legacy, null, ref isXr).TAG;
        Assert.True(isXr);
        Assert.Equal(new[] { "AHU-1", "CH-2" }, tags.Select(t => t.TagName));

        var xml = service.GetHybrisXmlByTags(Legacy, tags, "HP-2", "HQ-2");
        // For legacy projects the job id is the GUID derived from the project name.
        Assert.Equal(("HP-2", "HQ-2", Utility.GetGuid(Legacy).ToString()), (xml.HYBRIS_ID, xml.ATTRIBUTES_LIST.JOB.HYBRIS_ID, xml.ATTRIBUTES_LIST.JOB.ECAT_PROJECTID));
        Assert.Equal(tags.Select(t => t.TAGID.ToString()), xml.TAGS.Select(t => t.ECAT_TAGID));
        Assert.Equal(new[] { "2024-02-01T10:15:00", "2024-02-03T08:00:00" }, xml.TAGS.Select(t => t.LAST_MODIFIED));
        Assert.Equal("FLT-24", xml.TAGS[0].BASEUNITS.Single().COMPONENTS.Single().PARTNUMBER);
    }

    [Fact]
    public void Unknown_legacy_project_ends_in_LegacyECatException_with_the_components_message()
    {
        var ex = Assert.Throws<LegacyECatException>(() => new MIRENO.Service(false).GetTags("No Such Project", null));
        // EndsWith, because the service puts its own text ahead of the component's message.
        Assert.EndsWith("Project not found: No Such Project", ex.Message);
    }

    [Fact]
    public async Task Unknown_NgEcat_project_keeps_the_services_status()
    {
        // NgEcatDL is called directly with a relative request path, and the service's 404 comes
        // through as ErrorCode.
        var ex = await Assert.ThrowsAsync<EcatServiceException>(() => new MIRENO.Data.NgEcatDL().GetTags("Tag/GetTagListEx?projectId=00000000-0000-0000-0000-000000000001"));
        Assert.Equal(404, ex.ErrorCode);
    }
}
