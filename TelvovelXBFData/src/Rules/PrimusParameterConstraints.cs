/*
 * Holds a parameter's allowed values as a table of named, typed columns and string-valued rows,
 * and answers lookups against that table. The table is filled either from a BT2 COM parameter or
 * from an XML element. Both Refresh overloads first Clear the table, then build the columns, take
 * the value key from the primary column index, and add one row per value. Min, max, index and
 * description lookups find their columns through configurable captions whose defaults are set in
 * the fields. ToXElement writes the table out column by column, with one Values list under each
 * column.
 */
using BT2CONFIGINTERFACELib;
using BT2PROXYDATALib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Telvovel.XBF.Rules
{
    public class PrimusParameterConstraints : XBObject, IParameterConstraints
    {
        /// <summary>
        /// Stays empty until a Refresh finds at least one column; it then holds the caption of the
        /// primary column, which identifies each row's value.
        /// </summary>
        protected string _valueKey = "";
        protected string _descriptionKey = "Description";
        protected string _index1Key = "Index1";
        protected string _index2Key = "Index2";
        protected string _max1Key = "Max1";
        protected string _max2Key = "Max2";
        protected string _min1Key = "Min1";
        protected string _min2Key = "Min2";

        /// <summary>
        /// Keyed by column caption, so two columns with the same caption cannot both be stored;
        /// adding the second throws.
        /// </summary>
        protected IDictionary<string, ParameterConstraintColumn> _columns;
        protected IList<ParameterConstraintRow> _rows;

        /// <summary>
        /// An empty argument keeps the matching default caption, so callers can override just the
        /// keys they need by name. Clear runs last, so Columns and Rows are never null on a fresh
        /// instance.
        /// </summary>
        public PrimusParameterConstraints(string descriptionKey = "", string index1Key = "", string min1Key = "", string max1Key = "", string index2Key = "", string min2Key = "", string max2Key = "")
        {
            if (descriptionKey.Length > 0)
            {
                _descriptionKey = descriptionKey;
            }

            if (index1Key.Length > 0)
            {
                _index1Key = index1Key;
            }

            if (min1Key.Length > 0)
            {
                _min1Key = min1Key;
            }

            if (max1Key.Length > 0)
            {
                _max1Key = max1Key;
            }

            if (index2Key.Length > 0)
            {
                _index2Key = index2Key;
            }

            if (min2Key.Length > 0)
            {
                _min2Key = min2Key;
            }

            if (max2Key.Length > 0)
            {
                _max2Key = max2Key;
            }

            Clear();
        }

        internal PrimusParameterConstraints(IBT2Parameter primusParam, string descriptionKey = "", string index1Key = "", string min1Key = "", string max1Key = "", string index2Key = "", string min2Key = "", string max2Key = "")
            : this(descriptionKey, index1Key, min1Key, max1Key, index2Key, min2Key, max2Key)
        {
            this.Refresh(primusParam);
        }

        public PrimusParameterConstraints(XElement xParam, string descriptionKey = "", string index1Key = "", string min1Key = "", string max1Key = "", string index2Key = "", string min2Key = "", string max2Key = "")
            : this(descriptionKey, index1Key, min1Key, max1Key, index2Key, min2Key, max2Key)
        {
            this.Refresh(xParam);
        }

        /// <summary>
        /// Drops both collections before the base dispose runs, so Columns and Rows return null
        /// afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                try
                {
                    this._columns = null;
                    this._rows = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        public IDictionary<string, ParameterConstraintColumn> Columns
        {
            get { return _columns; }
        }

        public string DescriptionKey
        {
            get { return _descriptionKey; }
        }

        public string Index1Key
        {
            get { return _index1Key; }
        }

        public string Index2Key
        {
            get { return _index2Key; }
        }

        public string Max1Key
        {
            get { return _max1Key; }
        }

        public string Min1Key
        {
            get { return _min1Key; }
        }

        public string Max2Key
        {
            get { return _max2Key; }
        }

        public string Min2Key
        {
            get { return _min2Key; }
        }

        public IList<ParameterConstraintRow> Rows
        {
            get { return _rows; }
        }

        public string ValueKey
        {
            get { return _valueKey; }
        }

        /// <summary>
        /// Replaces the collections rather than emptying them, so references obtained earlier from
        /// Columns or Rows keep their old contents.
        /// </summary>
        public virtual void Clear()
        {
            this._columns = new Dictionary<string, ParameterConstraintColumn>();
            this._rows = new List<ParameterConstraintRow>();
        }

        /// <summary>
        /// Throws KeyNotFoundException if a row lacks the value column.
        /// </summary>
        public bool ContainsValue(string value)
        {
            return Rows.Any(row => row.Properties[_valueKey] == value);
        }

        /// <summary>
        /// Columns are compared pairwise in enumeration order and rows by list position. Tables
        /// that hold the same columns or rows in a different order are therefore unequal, even
        /// though each ParameterConstraintRow compares its own entries by key.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            if (!(obj is PrimusParameterConstraints))
            {
                return false;
            }
            PrimusParameterConstraints constraints = obj as PrimusParameterConstraints;
            if (this.Columns.Count != constraints.Columns.Count)
            {
                return false;
            }
            for (int i = 0; i < this.Columns.Count; i++)
            {
                if (!this.Columns.ElementAt(i).Value.Equals(constraints.Columns.ElementAt(i).Value))
                {
                    return false;
                }
            }
            if (this.Rows.Count != constraints.Rows.Count)
            {
                return false;
            }
            for (int j = 0; j < this.Rows.Count; j++)
            {
                if (!this.Rows[j].Equals(constraints.Rows[j]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any rangeNum other than 2 selects the first range.
        /// </summary>
        public double GetIndex(byte rangeNum = 1)
        {
            string indexKey;
            switch (rangeNum)
            {
                case 1: indexKey = _index1Key;
                    break;

                case 2: indexKey = _index2Key;
                    break;

                default: indexKey = _index1Key;
                    break;
            }

            // A missing column yields 0, so callers cannot tell it apart from a stored index of 0.
            if (!Columns.ContainsKey(indexKey))
            {
                return 0;
            }

            double index;
            try
            {
                // Only the first row is read. With no rows, the list indexer throws and the catch
                // turns that into 0, as it does for text that will not convert to a number.
                index = Convert.ToDouble(Rows[0].Properties[indexKey]);
            }
            catch (Exception)
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Follows the same pattern as GetIndex: range 2 selects Max2, any other number selects
        /// Max1, and a missing column, an empty table or unparseable text gives 0.
        /// </summary>
        public double GetMax(byte rangeNum = 1)
        {
            string maxKey;
            switch (rangeNum)
            {
                case 1: maxKey = _max1Key;
                    break;

                case 2: maxKey = _max2Key;
                    break;

                default: maxKey = _max1Key;
                    break;
            }

            if (!Columns.ContainsKey(maxKey))
            {
                return 0;
            }

            double max;
            try
            {
                max = Convert.ToDouble(Rows[0].Properties[maxKey]);
            }
            catch (Exception)
            {
                max = 0;
            }

            return max;
        }

        /// <summary>
        /// Follows the same pattern as GetIndex, but uses the Min1 and Min2 captions.
        /// </summary>
        public double GetMin(byte rangeNum = 1)
        {
            string minKey;
            switch (rangeNum)
            {
                case 1: minKey = _min1Key;
                    break;

                case 2: minKey = _min2Key;
                    break;

                default: minKey = _min1Key;
                    break;
            }

            if (!Columns.ContainsKey(minKey))
            {
                return 0;
            }

            double min;
            try
            {
                min = Convert.ToDouble(Rows[0].Properties[minKey]);
            }
            catch (Exception)
            {
                min = 0;
            }

            return min;
        }

        /// <summary>
        /// Falls back to the value itself when there is no description column or no row matches.
        /// When several rows share the value, the description comes from the first one.
        /// </summary>
        public string GetValueDescription(string value)
        {
            if (Columns.ContainsKey(_descriptionKey))
            {
                if (ContainsValue(value))
                {
                    return Rows.First(row => row.Properties[_valueKey] == value).Properties[_descriptionKey];
                }
                else
                {
                    return value;
                }
            }
            return value;
        }

        /// <summary>
        /// Produces one pair per row, in row order. A row without a description entry uses its
        /// value as the description, and a row without the value entry throws KeyNotFoundException.
        /// </summary>
        public IList<ValueDescriptionPair> GetValueDescriptionList()
        {
            return Rows.Select(row =>
                {
                    string val = row.Properties[_valueKey];
                    string desc = (row.Properties.ContainsKey(_descriptionKey)) ? row.Properties[_descriptionKey] : row.Properties[_valueKey];
                    return new ValueDescriptionPair(val, desc);
                }).ToList();
        }

        /// <summary>
        /// Both bound columns must exist for the range to be checked at all. Otherwise the answer
        /// is false, as it is for any rangeNum that falls back to range 1 without those columns.
        /// </summary>
        public bool IsValueInRange(byte rangeNum, double value)
        {
            string minKey, maxkey;
            switch (rangeNum)
            {
                case 1: minKey = _min1Key;
                    maxkey = _max1Key;
                    break;

                case 2: minKey = _min2Key;
                    maxkey = _max2Key;
                    break;

                default: minKey = _min1Key;
                    maxkey = _max1Key;
                    break;
            }

            if (!Columns.ContainsKey(minKey))
            {
                return false;
            }
            if (!Columns.ContainsKey(maxkey))
            {
                return false;
            }

            bool result = false;
            try
            {
                // Bounds are inclusive and each row is its own interval. For example, with rows
                // 0–10 and 20–30, a value of 15 gives false and 20 gives true. Any stops at the
                // first match, so a malformed row after that match is never converted; one reached
                // earlier throws and makes the whole result false.
                result = Rows.Where(row => Convert.ToDouble(row.Properties[minKey]) <= value && value <= Convert.ToDouble(row.Properties[maxkey])).Any();
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public void Refresh(IBT2Parameter primusParam)
        {
            // Clearing first means a failure partway through leaves only what was built before the
            // throw.
            this.Clear();

            IBT2ParameterData paramData = primusParam.Data;
            IBT2ParameterColumns paramColumns = paramData.Columns;
            IBT2ParameterValues paramValues = paramData.Values;

            for (int i = 0; i < paramColumns.Count; i++)
            {
                IBT2ParameterColumn col = paramColumns[i];
                string caption = col.Caption;
                // Enum.Parse receives the COM data type as its numeric string, which also succeeds
                // for numbers that have no named ParamDataType member.
                ParamDataType dtype = (ParamDataType)Enum.Parse(typeof(ParamDataType), ((int)col.DataType).ToString());
                ParameterConstraintColumn paramCol = new ParameterConstraintColumn(caption, dtype);
                if (paramCol != null)
                {
                    _columns.Add(paramCol.Caption, paramCol);
                }
                // Each COM column wrapper obtained from the indexer is released right after use,
                // inside the loop.
                ComRelease.Release(col);
                col = null;
            }

            // With no columns there are no rows to read, so the three COM objects are released
            // here and _valueKey keeps its previous content.
            if (_columns.Count == 0)
            { 
                ComRelease.Release(paramValues);
                ComRelease.Release(paramColumns);
                ComRelease.Release(paramData);
                return;
            }

            int valueKeyIndex = paramColumns.PrimaryColumn;
            // The primary index is applied to the dictionary's enumeration order, which is taken
            // to match the order the columns were added in above.
            _valueKey = _columns.ElementAt(valueKeyIndex).Value.Caption;

            int rowCount = paramValues.RowCount;
            for (int i = 0; i < rowCount; i++)
            {
                IBT2ParameterRow row = paramValues[i];
                ParameterConstraintRow paramRow = new ParameterConstraintRow();
                for (int j = 0; j < paramColumns.Count; j++)
                {
                    IBT2ParameterColumn col = paramColumns[j];
                    string colName = col.Caption;
                    // Cells are stored as text through ToString and are converted back to numbers
                    // only by the lookup methods.
                    string rowVal = (row[j]).ToString();
                    paramRow.Properties.Add(colName, rowVal);
                    ComRelease.Release(col);
                    col = null;
                }
                _rows.Add(paramRow);
                ComRelease.Release(row);
                row = null;
            }
            // The wrappers are released in reverse order of acquisition. The primusParam passed in
            // is not released here; it stays with the caller.
            ComRelease.Release(paramValues);
            paramValues = null;
            ComRelease.Release(paramColumns);
            paramColumns = null;
            ComRelease.Release(paramData);
            paramData = null;
        }

        /// <summary>
        /// Expects Column elements anywhere below xParam, each with Caption and DataType attributes
        /// and a list of Value elements, plus a direct Columns child that carries a PrimaryColumn
        /// attribute.
        /// </summary>
        public void Refresh(XElement xParam)
        {
            this.Clear();

            // ToDictionary throws ArgumentException if two Column elements share a caption, and a
            // missing Caption or DataType attribute throws NullReferenceException.
            Dictionary<string, ParameterConstraintColumn> paramCols = xParam.Descendants("Column")
                .Select(col =>
                {
                    string caption = col.Attribute("Caption").Value;
                    ParamDataType dtype = (ParamDataType)Int32.Parse(col.Attribute("DataType").Value);
                    return new ParameterConstraintColumn(caption, dtype);
                })
                .ToDictionary(col => col.Caption, col => col);

            if (paramCols != null)
            {
                _columns = paramCols;
            }
            else
            {
                throw new ApplicationException("Unable to create constraints for parameter \n" + xParam.ToString());
            }

            if (_columns.Count == 0)
            {
                return;
            }

            int valueKeyIndex = 0;
            // If the attribute text does not parse, TryParse sets the index to 0 and the first
            // column becomes the value key. A missing Columns child or PrimaryColumn attribute
            // throws instead.
            Int32.TryParse(xParam.Element("Columns").Attribute("PrimaryColumn").Value, out valueKeyIndex);
            _valueKey = _columns.ElementAt(valueKeyIndex).Value.Caption;

            // The row count comes from the first column's Value elements, so every other column
            // needs at least that many values or ElementAt throws. For example, 3 values in the
            // first column and 2 in another fails on the third row.
            int rowCount = xParam.Descendants("Column").First().Descendants("Value").Count();
            for (int i = 0; i < rowCount; i++)
            {
                ParameterConstraintRow paramRow = new ParameterConstraintRow();

                foreach (XElement col in xParam.Descendants("Column"))
                {
                    string colName = col.Attribute("Caption").Value;
                    string rowVal = col.Descendants("Value").ElementAt(i).Value;

                    paramRow.Properties.Add(colName, rowVal);
                }
                _rows.Add(paramRow);
            }
        }

        #region Standard Overrides
        /// <summary>
        /// Returns the XML text produced by ToXElement, so the string holds the full table rather
        /// than a short summary.
        /// </summary>
        public override string ToString()
        {
            XElement xParam = ToXElement();
            return xParam.ToString();
        }
        #endregion

        #region XML
        public XElement ToXElement()
        {
            // PrimaryColumn is the position of _valueKey among the captions, or -1 if no caption
            // matches it.
            System.Xml.Linq.XElement colList = new XElement("Columns",
                new XAttribute("Count", _columns.Count.ToString()),
                new XAttribute("PrimaryColumn", _columns.Keys.ToList().IndexOf(_valueKey)));

            System.Xml.Linq.XElement paramCol;
            System.Xml.Linq.XElement rowList;
            System.Xml.Linq.XElement paramValue;

            foreach (var col in _columns.Values)
            {
                paramCol = new XElement("Column",
                    new XAttribute("Caption", col.Caption),
                    new XAttribute("DataType", (int)col.DataType));

                // A table without rows writes its Column elements with no Values child.
                if (_rows.Count > 0)
                {
                    rowList = new XElement("Values");

                    foreach (var row in _rows)
                    {
                        // Each row must hold an entry for every column caption; a missing one
                        // throws KeyNotFoundException.
                        paramValue = new XElement("Value", row.Properties[col.Caption]);
                        rowList.Add(paramValue);
                    }
                    paramCol.Add(rowList);
                }
                colList.Add(paramCol);
            }
            return colList;
        }

        #endregion
    }
}
