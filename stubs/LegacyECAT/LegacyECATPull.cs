// Stand-in for the legacy catalogue COM object LegacyToHybrisXFer.LegacyECATPull: answers the
// command XML that MIRENO's LegacyCommand builds from the projects and tags in legacy-data.xml.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LegacyToHybrisXFer
{
    public class LegacyECATPull
    {
        private readonly XElement data = XElement.Load(Path.Combine(
            System.AppDomain.CurrentDomain.BaseDirectory, "legacy-data.xml"));

        public MSXML2.IXMLDOMDocument2 Pull(ref MSXML2.IXMLDOMDocument2 command)
        {
            MSXML2.IXMLDOMDocument2 reply = new MSXML2.DOMDocument30Class();
            reply.loadXML(Answer(XElement.Parse(command.xml)).ToString(SaveOptions.DisableFormatting));
            return reply;
        }

        public string PullNGECAT(ref string command)
        {
            return Answer(XElement.Parse(command)).ToString(SaveOptions.DisableFormatting);
        }

        private XElement Answer(XElement command)
        {
            string name = ((string)command.Element("NAME")).Trim();
            if (name == "getProjectList")
            {
                return new XElement("PROJECTLIST", data.Elements("PROJECT").Select(p => new XElement("PROJECT", p.Elements().Where(e => e.Name != "TAG"))));
            }
            if (name == "getHybrisXMLNoUI")
            {
                XElement selection = command.Descendants("UserSelectionTransfer").Single();
                return HybrisXml((string)selection.Element("ProjectName"), selection.Descendants("Tag"));
            }
            XElement project = FindProject(Parameter(command, "projectName"));
            if (project == null)
            {
                return Error("Project not found: " + Parameter(command, "projectName"));
            }
            if (name == "getTagList")
            {
                var tags = project.Elements("TAG").Select(t => new XElement("TAG", t.Elements().Where(e => e.Name != "BASEUNIT"))).ToList();
                return new XElement("TAGLIST", tags, new XElement("TotalCount", tags.Count), new XElement("TotalPages", 1));
            }
            if (name == "getTags")
            {
                XElement wanted = command.Descendants("TAG").Single();
                XElement tag = FindTag(project, (string)wanted.Element("NAME"), (string)wanted.Element("PDSG"));
                return tag == null ? Error("Tag not found: " + (string)wanted.Element("NAME")) : new XElement("TAGS", tag);
            }
            return Error("Unknown command: " + name);
        }

        private XElement HybrisXml(string projectName, System.Collections.Generic.IEnumerable<XElement> selected)
        {
            XElement project = FindProject(projectName);
            if (project == null)
            {
                return Error("Project not found: " + projectName);
            }
            var tags = new XElement("TAGS");
            foreach (XElement choice in selected)
            {
                XElement tag = FindTag(project, choice.Value.Trim(), (string)choice.Attribute("PDSG"));
                if (tag == null)
                {
                    return Error("Tag not found: " + choice.Value.Trim());
                }
                tags.Add(new XElement("TAG",
                    new XAttribute("NAME", (string)tag.Element("NAME")),
                    new XAttribute("LAST_MODIFIED", (string)tag.Element("LASTMODIFIEDDATE") ?? ""),
                    new XElement("ATTRIBUTES_LIST",
                        new XElement("BUILDVERSION", (string)tag.Element("TAGVERSION")),
                        new XElement("MARKFOR", (string)tag.Element("NAME")),
                        new XElement("PDSG", (string)tag.Element("PDSG")),
                        new XElement("LEGACY_TAGID", (string)tag.Element("ID"))),
                    new XElement("BASEUNITS", tag.Elements("BASEUNIT"))));
            }
            return new XElement("PROJECT", new XAttribute("NAME", projectName),
                new XElement("ATTRIBUTES_LIST", new XElement("JOB", new XAttribute("NAME", projectName), new XAttribute("LEGACY_PROJECTNAME", projectName))),
                tags);
        }

        private XElement FindProject(string projectName)
        {
            return data.Elements("PROJECT").FirstOrDefault(p => (string)p.Element("NAME") == projectName);
        }

        private static XElement FindTag(XElement project, string tagName, string pdsg)
        {
            return project.Elements("TAG").FirstOrDefault(t => (string)t.Element("NAME") == tagName && (string)t.Element("PDSG") == pdsg);
        }

        private static string Parameter(XElement command, string parameterName)
        {
            return command.Elements("PARAMETER").Where(p => ((string)p.Element("NAME")).Trim() == parameterName)
                .Select(p => ((string)p.Element("VALUE")).Trim()).FirstOrDefault();
        }

        private static XElement Error(string message)
        {
            return new XElement("LegacyECAT", new XElement("returnError", -1), new XElement("errorMessage", message));
        }
    }
}
