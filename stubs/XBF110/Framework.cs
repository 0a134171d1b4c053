// Stand-in for the hosting catalogue framework: keeps projects and their tags in memory and answers the requests tools send.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace XBSI110
{
    public interface IProfile
    {
        string ID { get; }
    }

    /// <summary>A framework menu; items are active when enabled by the host.</summary>
    public class Menu
    {
        public HashSet<string> ActiveItems { get; } = new HashSet<string>();

        public bool IsItemActive(string itemName)
        {
            return ActiveItems.Contains(itemName);
        }
    }
}

namespace XBFU110
{
    /// <summary>Instantiates (views) the framework for a tool.</summary>
    public class CXBuilder : _CXBuilder
    {
        private XBF110.Framework _framework;
        private bool _standAlone;

        public void View(ref object oFramework, bool bViewUI = false)
        {
            _framework = oFramework as XBF110.Framework ?? new XBF110.Framework();
            oFramework = _framework;
        }

        public XBF110.Framework Framework { get { return _framework; } }

        public int ShutDown(ref bool bNoSave)
        {
            _framework = null;
            return 0;
        }

        public void set_StandAlone(ref bool value) { _standAlone = value; }
        public bool get_StandAlone() { return _standAlone; }
    }
}

namespace XBF110
{
    public class HostProject
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public List<XElement> Tags { get; } = new List<XElement>();
    }

    public class Framework : XBSI110.IProfile
    {
        private readonly Dictionary<string, XBSI110.Menu> _menus = new Dictionary<string, XBSI110.Menu>();
        private int _nextTagID = 1;

        public Framework()
        {
            MessageRouter = new MessageRouter(this);
        }

        public MessageRouter MessageRouter { get; private set; }
        public string BinPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public string ID { get; set; } = "OrdinaryUser";
        public List<HostProject> Projects { get; } = new List<HostProject>();
        public Dictionary<string, string> Options { get; } = new Dictionary<string, string>();
        public List<string> Subscriptions { get; } = new List<string>();

        public XBSI110.Menu GetMenu(string name)
        {
            if (!_menus.ContainsKey(name)) _menus[name] = new XBSI110.Menu();
            return _menus[name];
        }

        public HostProject AddProject(string name)
        {
            var project = new HostProject { ID = Projects.Count + 1, Name = name };
            Projects.Add(project);
            return project;
        }

        /// <summary>Adds a tag (a TAGS element) to a project and gives it the next tag ID.</summary>
        public XElement AddTag(HostProject project, string pdsg, string tagName, XElement tags = null)
        {
            tags = tags == null ? new XElement("TAGS", new XElement("TAG")) : new XElement(tags);
            var tag = tags.Element("TAG");
            tag.SetElementValue("lTagID", _nextTagID++);
            tag.SetElementValue("TagName", tagName);
            tag.SetElementValue("ProdName", pdsg);
            project.Tags.Add(tags);
            return tags;
        }

        private static string id(XElement tags) { return (string)tags.Element("TAG").Element("lTagID"); }
        private static string name(XElement tags) { return (string)tags.Element("TAG").Element("TagName"); }
        private static string pdsg(XElement tags) { return (string)tags.Element("TAG").Element("ProdName"); }

        /// <summary>Answers a request; an unknown project gives "0", an unknown request "".</summary>
        internal string Handle(Request r)
        {
            if (r.RequestName.Contains("Subscribe"))
            {
                Subscriptions.Add(r.RequestName + ":" + string.Join(",", r.Parameters.Select(v => v.Value)));
                return "";
            }
            switch (r.RequestName)
            {
                case "GetProjectList":
                    return new XElement("PROJECTS", Projects.Select(p =>
                        new XElement("PROJECT", new XElement("ID", p.ID), new XElement("NAME", p.Name)))).ToString();
                case "GetOptionData":
                    return new XElement("Options", Options.Select(o =>
                        new XElement("Option", new XElement("Name", o.Key), new XElement("Value", o.Value)))).ToString();
                case "ProjectSave":
                    return "True";
                case "UpdateTag":
                case "ProcessSubscriberEvent":
                case "SelectMIRENONode":
                    return "";
            }

            var project = Projects.FirstOrDefault(p => p.Name == r.Parameters["projectName"]
                || p.ID.ToString() == r.Parameters["projectID"]);
            if (project == null) return "0";

            switch (r.RequestName)
            {
                case "GetProjectInfo":
                    return new XElement("PROJECT", new XElement("ID", project.ID), new XElement("NAME", project.Name)).ToString();
                case "ProjectOpen":
                case "RefreshTagsInTree":
                    return "-1";
                case "GetTagList":
                    string filter = r.Parameters["pdsgFilter"];
                    return new XElement("TAGS", project.Tags
                        .Where(t => filter == "*" || pdsg(t) == filter)
                        .Select(t => new XElement("TAG", new XElement("PDSG", pdsg(t)), new XElement("ID", id(t)), new XElement("Name", name(t))))).ToString();
                case "GetTags":
                    return new XElement("TAGS", project.Tags
                        .Where(t => pdsg(t) == r.Parameters["pdsg"] && matches(t.Element("TAG"), r.Parameters["sqlWhereFilter"]))
                        .Select(t => new XElement(t.Element("TAG")))).ToString();
                case "SetTags":
                    foreach (var tag in XElement.Parse(r.Parameters["tags"]).Elements("TAG"))
                    {
                        int index = project.Tags.FindIndex(t => id(t) == (string)tag.Element("lTagID"));
                        if (index < 0) return "0";
                        project.Tags[index] = new XElement("TAGS", new XElement(tag));
                    }
                    return "-1";
                case "TagNew":
                    string data = r.Parameters["data"];
                    return AddTag(project, r.Parameters["pdsg"], r.Parameters["tagName"], data == null ? null : XElement.Parse(data)).ToString();
                case "TagCopy":
                    var source = project.Tags.FirstOrDefault(t => name(t) == r.Parameters["tagName"]);
                    return source == null ? "" : AddTag(project, pdsg(source), r.Parameters["newTagName"], source).ToString();
                case "TagRename":
                    var renamed = project.Tags.FirstOrDefault(t => name(t) == r.Parameters["tagName"]);
                    if (renamed == null || r.Parameters["newTagName"] == null) return "";
                    renamed.Element("TAG").SetElementValue("TagName", r.Parameters["newTagName"]);
                    return new XElement("TagName", r.Parameters["newTagName"]).ToString();
                case "TagDelete":
                    if (r.Parameters["tagList"] == null) return "1";
                    var names = XElement.Parse(r.Parameters["tagList"]).Elements("TAG").Select(t => (string)t.Element("NAME")).ToList();
                    project.Tags.RemoveAll(t => names.Contains(name(t)));
                    return "0";
            }
            return "";
        }

        /// <summary>Applies the "( lTagID IN ( .. ) )" and "PartNumber LIKE 'x*'" parts of a GetTags filter.</summary>
        private static bool matches(XElement tag, string where)
        {
            if (string.IsNullOrEmpty(where)) return true;
            var ids = Regex.Match(where, @"lTagID IN \(([^)]*)\)");
            if (ids.Success && !ids.Groups[1].Value.Split(',').Select(s => s.Trim()).Contains((string)tag.Element("lTagID")))
                return false;
            var likes = Regex.Matches(where, @"PartNumber LIKE '((?:[^']|'')*)\*'").Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'")).ToList();
            string partNumber = (string)tag.Element("PartNumber") ?? "";
            return likes.Count == 0 || likes.Any(p => partNumber.StartsWith(p));
        }
    }

    /// <summary>Delivers messages to registered listeners, or to the host when no listener has the destination ID.</summary>
    public class MessageRouter
    {
        private readonly Framework _framework;
        private readonly Dictionary<string, _IMessageListener> _listeners = new Dictionary<string, _IMessageListener>();

        internal MessageRouter(Framework framework)
        {
            _framework = framework;
        }

        public void RegisterListener(_IMessageListener listener)
        {
            _listeners[listener.id] = listener;
        }

        public void UnregisterListener(string id)
        {
            _listeners.Remove(id);
        }

        public string SendMessage(ref Message msg)
        {
            _IMessageListener listener;
            if (msg.Destination != null && _listeners.TryGetValue(msg.Destination, out listener))
                return listener.ReceiveMessage(ref msg);
            if (msg.MsgType == MessageTypeConstants.cbRequestMsg)
                return _framework.Handle(Request.FromXML(msg.Body));
            return "";
        }
    }
}
