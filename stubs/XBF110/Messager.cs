// Stand-in for the XBF110 messager: messages, requests and variables as plain objects; requests travel as XML bodies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XBF110
{
    public enum MessageTypeConstants { cbCustomMsg, cbEventMsg, cbRequestMsg, cbResponseMsg }
    public enum RequestTypeConstants { cbRetrieveData, cbUpdateData }
    public enum VariableTypeConstants { cbStringType, cbLongType, cbBooleanType, cbXMLType }
    public enum EventObjectTypeConstants { cbCustomViewControl }
    public enum EventConstants { cbSelect }

    public class Message
    {
        public string Source { get; set; }
        public string Destination { get; set; }
        public MessageTypeConstants MsgType { get; set; }
        public string Body { get; private set; }

        public void let_Body(string body)
        {
            Body = body;
        }
    }

    public class Variable
    {
        public string Name { get; set; }
        public VariableTypeConstants Type { get; set; }
        public object Value { get; set; }
        public bool ReadOnly { get; set; }
    }

    /// <summary>Request parameters by name; adding a name again replaces its value.</summary>
    public class Variables : IEnumerable<Variable>
    {
        private readonly List<Variable> _items = new List<Variable>();

        public void Add(VariableTypeConstants type, string name, object value, bool readOnly = false)
        {
            _items.RemoveAll(v => v.Name == name);
            _items.Add(new Variable { Type = type, Name = name, Value = value, ReadOnly = readOnly });
        }

        public string this[string name]
        {
            get
            {
                var v = _items.FirstOrDefault(i => i.Name == name);
                return v == null || v.Value == null ? null : Convert.ToString(v.Value);
            }
        }

        public IEnumerator<Variable> GetEnumerator() { return _items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Request : _Request
    {
        public string RequestName { get; set; }
        public RequestTypeConstants RequestType { get; set; }
        public VariableTypeConstants ReturnType { get; set; }
        public Variables Parameters { get; } = new Variables();

        public string CreateXML()
        {
            return new XElement("Request",
                new XAttribute("Name", RequestName ?? ""),
                new XAttribute("Type", RequestType),
                new XAttribute("ReturnType", ReturnType),
                Parameters.Select(v => new XElement("Variable",
                    new XAttribute("Name", v.Name),
                    new XAttribute("Type", v.Type),
                    new XAttribute("ReadOnly", v.ReadOnly),
                    v.Value == null ? null : new XAttribute("Value", Convert.ToString(v.Value))))).ToString();
        }

        public static Request FromXML(string xml)
        {
            var e = XElement.Parse(xml);
            var request = new Request
            {
                RequestName = (string)e.Attribute("Name"),
                RequestType = (RequestTypeConstants)Enum.Parse(typeof(RequestTypeConstants), (string)e.Attribute("Type")),
                ReturnType = (VariableTypeConstants)Enum.Parse(typeof(VariableTypeConstants), (string)e.Attribute("ReturnType")),
            };
            foreach (var v in e.Elements("Variable"))
                request.Parameters.Add((VariableTypeConstants)Enum.Parse(typeof(VariableTypeConstants), (string)v.Attribute("Type")),
                    (string)v.Attribute("Name"), (string)v.Attribute("Value"), (bool)v.Attribute("ReadOnly"));
            return request;
        }
    }

    /// <summary>An event or response message; the body is kept as sent.</summary>
    public class Event
    {
        public string Body { get; set; }
    }

    public class Response
    {
        public string Body { get; set; }
    }
}
