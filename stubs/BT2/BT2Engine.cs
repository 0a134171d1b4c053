// Stand-in for the BT2 rules engine: a configurator library that holds parameters and their values as set and read; no rules run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BT2PROXYDATALib;

namespace BT2PROXYDATALib
{
    /// <summary>Per-parameter link object the engine registers with the host's server proxy.</summary>
    public interface IBT2ServerProxyEvents
    {
    }

    /// <summary>Host-side callback object the configurator reports parameter changes to.</summary>
    public interface IBT2ServerProxy
    {
        void DataChange(string ID, BT2ParameterData Data);
        void Reset();
        void ServerRegisterLink(string ID, IBT2ServerProxyEvents Events);
        void ServerUnRegisterLink(string ID, IBT2ServerProxyEvents Events);
    }

    public class BT2ParameterColumn : IBT2ParameterColumn
    {
        public string Caption { get; set; } = "";
        public BT2DataType DataType { get; set; }
    }

    public class BT2ParameterRow : IBT2ParameterRow
    {
        private readonly List<object> _values = new List<object>();

        public object this[int iIndex]
        {
            get { return iIndex < _values.Count ? _values[iIndex] : null; }
            set
            {
                while (_values.Count <= iIndex) _values.Add(null);
                _values[iIndex] = value;
            }
        }

        public bool Invalid { get; set; }
    }

    public class BT2ParameterValues : IBT2ParameterValues
    {
        internal readonly List<BT2ParameterRow> Rows = new List<BT2ParameterRow>();

        public int RowCount { get { return Rows.Count; } }

        public BT2ParameterRow this[int iIndex] { get { return Rows[iIndex]; } }
    }

    public class BT2ParameterColumns : IBT2ParameterColumns
    {
        internal readonly List<BT2ParameterColumn> Items = new List<BT2ParameterColumn>();

        public int Count { get { return Items.Count; } }

        public BT2ParameterColumn this[object vIndex]
        {
            get
            {
                if (vIndex is string) return Items.FirstOrDefault(c => c.Caption == (string)vIndex);
                return Items[Convert.ToInt32(vIndex)];
            }
        }

        public int PrimaryColumn { get; set; }
    }

    public class BT2ParameterData : IBT2ParameterData
    {
        public BT2DataType DataType { get; set; }
        public BT2ParameterValues Values { get; set; } = new BT2ParameterValues();
        public BT2ParameterColumns Columns { get; set; } = new BT2ParameterColumns();
    }
}

namespace BT2CONFIGINTERFACELib
{
    /// <summary>Root of a configurator's parameter tree.</summary>
    public interface IBT2ParameterBase : IBT2LogicObject
    {
        IBT2Parameter FindParameter(int id);
    }

    /// <summary>
    /// Loads a library file. The stand-in file format is one parameter per line:
    /// FullName[:string|integer|float|boolean][=default value]; lines starting with # are skipped.
    /// </summary>
    public class BT2ConfigurationLibrary : IBT2ConfigurationLibrary
    {
        private List<KeyValuePair<string, string>> _definitions;

        public void LoadBTL(string strFilename)
        {
            _definitions = File.ReadAllLines(strFilename)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(p[0].Trim(), p.Length > 1 ? p[1] : ""))
                .ToList();
        }

        public IBT2Configurator CreateConfigurator()
        {
            if (_definitions == null) throw new InvalidOperationException("No library loaded.");
            return new BT2Configurator(_definitions);
        }
    }

    public class BT2LogicObjects : IBT2LogicObjects
    {
        internal readonly List<IBT2LogicObject> Items = new List<IBT2LogicObject>();

        public int Count { get { return Items.Count; } }

        public IBT2LogicObject this[object aIndex]
        {
            get
            {
                if (aIndex is string) return Items.FirstOrDefault(o => o.Name == (string)aIndex);
                return Items[Convert.ToInt32(aIndex)];
            }
        }
    }

    public class BT2LogicObject : IBT2LogicObject
    {
        private readonly BT2LogicObjects _subObjects = new BT2LogicObjects();

        public BT2LogicObject(string fullname)
        {
            Fullname = fullname;
            Name = fullname.Substring(fullname.LastIndexOf('.') + 1);
        }

        public string Name { get; private set; }
        public string Fullname { get; private set; }
        public IBT2LogicObjects SubObjects { get { return _subObjects; } }

        internal BT2LogicObject GetGroup(string name)
        {
            var group = _subObjects.Items.OfType<BT2LogicObject>().FirstOrDefault(o => o.Name == name);
            if (group == null)
            {
                group = new BT2LogicObject(Fullname + "." + name);
                _subObjects.Items.Add(group);
            }
            return group;
        }
    }

    public class BT2ParameterBase : BT2LogicObject, IBT2ParameterBase
    {
        internal readonly Dictionary<int, BT2Parameter> ByID = new Dictionary<int, BT2Parameter>();

        public BT2ParameterBase(string fullname) : base(fullname)
        {
        }

        public IBT2Parameter FindParameter(int id)
        {
            BT2Parameter param;
            return ByID.TryGetValue(id, out param) ? param : null;
        }
    }

    /// <summary>A parameter leaf; setting Value reports the change to the server proxy.</summary>
    public class BT2Parameter : IBT2Parameter, IBT2ServerProxyEvents
    {
        private readonly BT2Configurator _configurator;
        private readonly int _id;
        private object _value;

        internal BT2Parameter(BT2Configurator configurator, int id, string fullname, object value)
        {
            _configurator = configurator;
            _id = id;
            Fullname = fullname;
            Name = fullname.Substring(fullname.LastIndexOf('.') + 1);
            _value = value;
        }

        public string Name { get; private set; }
        public string Fullname { get; private set; }
        public IBT2LogicObjects SubObjects { get { return new BT2LogicObjects(); } }
        public string Description { get { return ""; } }
        public bool Invalid { get { return false; } }
        public bool ReadOnly { get { return false; } }
        public bool Disabled { get { return false; } }
        public BT2ParameterData Data { get; } = new BT2ParameterData();

        public object Value
        {
            get { return _value; }
            set
            {
                value = convert(value);
                bool changed = !Equals(_value, value);
                _value = value;
                if (changed && _configurator.ServerProxy != null)
                    _configurator.ServerProxy.DataChange(_id.ToString(), Data);
            }
        }

        public void LoadValue(object aValue, object aOldValue)
        {
            _value = convert(aValue);
        }

        /// <summary>Stores values in the parameter's data type; booleans accept "-1"/"0" as well as True/False.</summary>
        private object convert(object value)
        {
            if (value == null) return null;
            string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            switch (Data.DataType)
            {
                case BT2DataType.bt2dtboolean:
                    bool b;
                    return bool.TryParse(text, out b) ? b : text.Length > 0 && Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture) != 0;
                case BT2DataType.bt2dtInteger:
                    return text.Length == 0 ? 0 : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
                case BT2DataType.bt2dtFloat:
                    return text.Length == 0 ? 0.0 : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }

        internal object Default { get; set; }
    }

    public class BT2Configurator : IBT2Configurator
    {
        private readonly BT2ParameterBase _parameters = new BT2ParameterBase("Parameters");
        private IBT2ServerProxy _serverProxy;

        internal BT2Configurator(IEnumerable<KeyValuePair<string, string>> definitions)
        {
            int id = 0;
            foreach (var definition in definitions)
            {
                string[] parts = definition.Key.Split(':')[0].Split('.');
                BT2LogicObject group = _parameters;
                for (int i = 1; i < parts.Length - 1; i++) group = group.GetGroup(parts[i]);
                string[] nameType = definition.Key.Split(':');
                var param = new BT2Parameter(this, ++id, nameType[0], null);
                if (nameType.Length > 1) param.Data.DataType = (BT2DataType)Enum.Parse(typeof(BT2DataType), "bt2dt" + nameType[1], true);
                param.LoadValue(definition.Value, null);
                param.Default = param.Value;
                ((BT2LogicObjects)group.SubObjects).Items.Add(param);
                _parameters.ByID.Add(id, param);
            }
        }

        public IBT2ParameterBase Parameters { get { return _parameters; } }

        public IBT2ServerProxy ServerProxy
        {
            get { return _serverProxy; }
            set
            {
                if (_serverProxy != null)
                    foreach (var p in _parameters.ByID) _serverProxy.ServerUnRegisterLink(p.Key.ToString(), p.Value);
                _serverProxy = value;
                if (_serverProxy != null)
                    foreach (var p in _parameters.ByID) _serverProxy.ServerRegisterLink(p.Key.ToString(), p.Value);
            }
        }

        public void Prepare()
        {
        }

        public void InitConfig()
        {
        }

        public void ResetConfig()
        {
            foreach (var p in _parameters.ByID.Values) p.LoadValue(p.Default, null);
        }

        public void TransientInitConfig()
        {
        }
    }
}
