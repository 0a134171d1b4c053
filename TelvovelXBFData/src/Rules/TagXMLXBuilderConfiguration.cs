using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BT2CONFIGINTERFACELib;

using BT2PROXYDATALib;
using Telvovel.XBF.Xml;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Telvovel.XBF.Rules
{
	/// <summary>
	/// TagXMLXBuilderConfiguration.
	/// Represents a Builder XML file and provides methods for handling such files.
	/// </summary>
	public class TagXMLXBuilderConfiguration : XBuilderConfiguration
	{
		#region FIELDS / CONSTANTS

		// Private
		private TagXBDom _tagDOM;

		private enum LineItemType
		{
			Accessory = 0,
			Warranty = 1,
			BlanketQuoteControls = 2
		}

		#endregion

		#region CONSTRUCTORS / INITIALIZE / DISPOSE 

		/// <summary>
		/// Constructs and initializes a new instance of the TagXMLXBuilderConfiguration class with a Tag XML
		/// </summary>
		/// <param name="tag">Tag XML</param>
		/// <param name="userLevel">Corporate or Distributor</param>
		/// <exception cref="System.ArgumentNullException">The tag must be non-null.</exception>
		/// <exception cref="System.ArgumentException">The tag XML must be well-formed.</exception>
		public TagXMLXBuilderConfiguration(XElement tag, bool generatesSAPData = false, ECatUserLevel userLevel = ECatUserLevel.Distributor, string brand = "")
			: base("", "", generatesSAPData, userLevel, brand)
		{
			if (tag == null)
				throw new ArgumentNullException("tag");

			// Only the root element name is checked here; the BTLName and SessionID lookups below
			// run against this same element.
			if (tag.Name != "TAGS")
				throw new ArgumentException("Tag XML is not properly formed.");

			_tagDOM = new TagXBDom(tag);

			string btl = Telvovel.XBF.Xml.XBDom.GetAttributeValueAsString(tag, "./TAG/L3Rules/Project/Application/System/Product/Rules", "BTLName");
			// The configurator key is the BTL file name without folder or extension, for example
			// "dir/Unit.btl" gives "Unit".
			_configuratorKey = Path.GetFileNameWithoutExtension(btl);

			_sessionID = Telvovel.XBF.Xml.XBDom.GetAttributeValueAsString(tag, "./TAG/L3Rules/Project/Application/System/Product/Rules", "SessionID");
		}

		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				_tagDOM = null;
				base.Dispose(disposing);
			}
		}

		#endregion

		#region METHODS 

		/// <summary>
		/// Returns whether or not the Configurator is initialized.
		/// </summary>
		public override bool IsInitialized
		{ get { return base.IsInitialized && _tagDOM.IsInitialized && _tagDOM.IsLoaded; } }

		/// <summary>
		/// This configurator is never loaded from a stream.
		/// </summary>
		public override bool IsLoadedFromStream
		{ get { return false; } }

		/// <summary>
		/// Perform actions that should be done prior to the configurator initializing
		/// </summary>
		/// <param name="rules">PrimusRules instance.</param>
		public override void DoPreparedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null)
		{
			base.DoPreparedActions(rules, parameterUpdates);
			// The session tables must be emptied before the engine initializes, or rows left from
			// an earlier load would be picked up with the restored selections.
			clearSession();
			// Preloaded before initialization so the engine starts in tag loading mode;
			// DoInitializedActions turns it off again.
			rules.PreloadValue("Parameters.Switches.bLoadingTagFromXML", true);
		}

		/// <summary>
		/// Perform actions that should be done after the configurator is initialized
		/// </summary>
		/// <param name="rules"></param>
		public override void DoInitializedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null)
		{
			base.DoInitializedActions(rules, parameterUpdates);

			// Each line item type is restored from the saved grid first; only when nothing could
			// be restored is the engine asked to refresh that list instead.
			if(restoreSelectedLineItems(LineItemType.Accessory, rules) == false)
				refreshLineItems(LineItemType.Accessory, rules);

			if (restoreSelectedLineItems(LineItemType.Warranty, rules) == false)
				refreshLineItems(LineItemType.Warranty, rules);

			if (restoreSelectedLineItems(LineItemType.BlanketQuoteControls, rules) == false)
				refreshLineItems(LineItemType.BlanketQuoteControls, rules);

			// Cleared only after all three line item types are handled, so the engine treats the
			// restore commands as part of the tag load.
			rules.SetValue("Parameters.Switches.bLoadingTagFromXML", false);
		}

		public override bool IsConfiguratorReusable(PrimusRules rules) { return false; }

		/// <summary>
		/// Load the TAG DOM into the configurator
		/// </summary>
		/// <param name="rules">PrimusRules</param>
		/// <returns>true if load is successful, otherwise false</returns>
		public override bool Load(PrimusRules rules)
		{
			XElement rulesNode = _tagDOM.GetElementRules();
			if (rulesNode == null)
				throw new RulesException("Rules Element could not be found in the Tag XML.");

			IDictionary<string, object> paramValues = null;
			try
			{
				// Only elements carrying both FullName and Value are preloaded; Group nodes and
				// incomplete elements are ignored. Values stay strings and are converted by the
				// engine.
				paramValues = rulesNode.Descendants("Element")
					.Where(e => e.Attribute("FullName") != null && e.Attribute("Value") != null)
					.ToDictionary(e => e.Attribute("FullName").Value, e => (object)e.Attribute("Value").Value);
			}
			catch (ArgumentException ex)
			{
				throw new RulesException("Error building a Dictionary of Parameter FullNames and Values.  Duplicate FullName. \n" + ex.Message);
			}

			rules.PreloadValue(paramValues);

			return true;
		}

		/// <summary>
		/// Save the configurator state to the Tag DOM
		/// </summary>
		/// <param name="rules">PrimusRules</param>
		public override void Save(PrimusRules rules)
		{
			renderRulesElement(rules);
		}

		/// <summary>
		/// Describes the state of the Configurator using the Tag DOM in the form of XML.
		/// </summary>
		/// <returns>Represents the Builder/Configurator as XML.</returns>
		public override string ToString()
		{
			// The tag XML is returned only once the base, the tag DOM and its load are all
			// complete; otherwise the base description is used.
			if (IsInitialized)
				return _tagDOM.RootElement.ToString();

			return base.ToString();
		}

		/// <summary>
		/// Deletes all Line Items from the Session tables.
		/// </summary>
		/// <exception cref="Telvovel.XBF.Rules.RulesException">Configurator Data Source must be configured.</exception>
		/// <exception cref="Telvovel.XBF.Rules.RulesException">Exception when attempting clear session table information.</exception>
		private void clearSession()
		{
			string connStr = "DSN=" + ConfiguratorODBC + ";Driver={Microsoft Access Driver (*.mdb)};Uid=Admin;Pwd=PASSWORD_PLACEHOLDER;";

			using (OdbcConnection cnn = new OdbcConnection(connStr))
			{
				OdbcCommand cmd = new OdbcCommand();
				OdbcTransaction trans = null;

				try
				{
					cnn.Open();
					trans = cnn.BeginTransaction();

					cmd.Connection = cnn;
					cmd.Transaction = trans;

					string cmdBase = @"DELETE FROM ";
					// Rows for this session and rows whose SessionID is '1' are both removed. The
					// session ID goes in as a positional ODBC parameter, and a null SessionID is
					// sent as an empty string.
					string cmdWhere = @" WHERE SessionID = ? OR SessionID = '1'";
					// One parameter is bound once and reused for every DELETE below; only
					// CommandText changes between tables.
					cmd.Parameters.AddWithValue("@SessionID", SessionID ?? "");

					// Tables absent from this configurator database are skipped, so a database
					// holding only some of these tables still clears without error.
					if (doesTableExist(cmd, "SelectedAccessory"))
					{
						cmd.CommandText = cmdBase + "SelectedAccessory" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "SelectedBaseUnit"))
					{
						cmd.CommandText = cmdBase + "SelectedBaseUnit" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "SelectedExtendedDescriptions"))
					{
						cmd.CommandText = cmdBase + "SelectedExtendedDescriptions" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "SelectedWarranty"))
					{
						cmd.CommandText = cmdBase + "SelectedWarranty" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "SuggestedAccMustHaves"))
					{
						cmd.CommandText = cmdBase + "SuggestedAccMustHaves" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "SuggestedWarMustHaves"))
					{
						cmd.CommandText = cmdBase + "SuggestedWarMustHaves" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "Summary"))
					{
						cmd.CommandText = cmdBase + "Summary" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					if (doesTableExist(cmd, "SelectedBlanketQuoteControl"))
					{
						cmd.CommandText = cmdBase + "SelectedBlanketQuoteControl" + cmdWhere;
						cmd.ExecuteNonQuery();
					}

					// All deletes commit together; any failure rolls back every table, so the
					// session is never left half cleared.
					trans.Commit();
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);

					// Attempt to roll back the transaction.
					try
					{
						// trans is still null if Open or BeginTransaction threw; the empty catch
						// swallows that and any rollback error so the original message is the one
						// reported.
						trans.Rollback();
					}
					catch
					{
					}

					throw new RulesException(String.Format("Exception when attempting to clear Session {0}from the Configurator Database (DSN '{1}') \n\n{2}", SessionID, ConfiguratorODBC, ex.Message));
				}

			}
		}

		private static bool doesTableExist(OdbcCommand cmd, string tableName)
		{
			// Mono's System.Data lacks the ODBC metadata that GetSchema reads, so the table is
			// probed with an empty query inside the session's transaction instead.
			using (OdbcCommand probe = new OdbcCommand("SELECT 1 FROM " + tableName + " WHERE 1=0", cmd.Connection, cmd.Transaction))
			{
				try
				{
					probe.ExecuteNonQuery();
					return true;
				}
				catch (OdbcException)
				{
					return false;
				}
			}
		}

		private void refreshLineItems(LineItemType lineItemType, PrimusRules rules)
		{
			string switchFullName;

			switch (lineItemType)
			{
				case LineItemType.Accessory:
					switchFullName = "Parameters.Public.Switches.bAccessoryRefresh";
					break;
				case LineItemType.Warranty:
					switchFullName = "Parameters.Public.Switches.bWarrantyRefresh";
					break;
				case LineItemType.BlanketQuoteControls:
					switchFullName = "Parameters.Public.Switches.bBlanketQuoteControlRefresh";
					break;
				default:
					return;
			}

			if (rules.ParameterExists(switchFullName) == true)
			{
				List<KeyValuePair<string, object>> switchValues = new List<KeyValuePair<string, object>>();
				switchValues.Add(new KeyValuePair<string, object>(switchFullName, false));
				// The switch is set false and then true in one call, so the engine sees a change
				// and runs its refresh even when the switch was already true.
				switchValues.Add(new KeyValuePair<string, object>(switchFullName, true));

				rules.SetValue(switchValues);
			}
		}

		private void renderRulesElement(PrimusRules rules)
		{
			XElement rulesElement = null;

			XElement oldRulesElement = _tagDOM.GetElementRules();
			if (oldRulesElement == null)
				throw new RulesException("Rules node could not be found.");

			IBT2ParameterBase parameterBase = rules.Configurator.Parameters;
			IBT2LogicObjects subObjects = parameterBase.SubObjects;
			for (int i = 0; i < subObjects.Count; i++)
			{
				IBT2LogicObject subObject = subObjects[i];

				//Only Parameters starting with 'Public' are eligible to be saved.
				if (subObject.Name.ToUpper() == "PUBLIC")
				{
					rulesElement = renderParameterTreeNode(subObject);
					rulesElement.Name = "Rules";
					rulesElement.SetAttributeValue("BTLName", Path.GetFileName(LibraryFile));
					rulesElement.SetAttributeValue("SessionID", SessionID);
					rulesElement.SetAttributeValue("Version", "1.2");
					rulesElement.SetAttributeValue("L3Modified", "0");

					// Attributes already on the old Rules element but not set here are carried
					// over, so extra attributes in the loaded tag survive a save. Attributes set
					// above win over the old values.
					foreach (XAttribute att in oldRulesElement.Attributes())
					{
						if (rulesElement.Attribute(att.Name) == null)
							rulesElement.SetAttributeValue(att.Name, att.Value);
					}
				}

				// Every COM object taken from the engine is released as soon as it is used, so
				// references are not held until garbage collection.
				ComRelease.Release(subObject);
				subObject = null;
			}

			ComRelease.Release(subObjects);
			subObjects = null;

			ComRelease.Release(parameterBase);
			parameterBase = null;

			// No Public group means nothing to replace, so the old Rules element is kept and an
			// exception is raised instead.
			if (rulesElement != null)
			{
				oldRulesElement.ReplaceWith(rulesElement);
			}
			else
				throw new RulesException("Failed to build new Rules XML.");
		}

		/// <summary>
		/// Called recursively to render the Param Tree starting at lo Node.
		/// </summary>
		/// <param name="paramTreeNode">Initial Node to start rendering from.</param>
		private XElement renderParameterTreeNode(IBT2LogicObject paramTreeNode)
		{
			// Parameters are leaves; anything else is rendered as a Group and its children are
			// walked recursively.
			if (paramTreeNode is IBT2Parameter)
			{
				return renderParameter((IBT2Parameter)paramTreeNode);
			}

			XElement group = new XElement("Group", new XAttribute("FullName", paramTreeNode.Fullname));

			IBT2LogicObjects subObjects = paramTreeNode.SubObjects;
			for (int i = 0; i < subObjects.Count; i++)
			{
				IBT2LogicObject subObject = subObjects[i];

				group.Add(renderParameterTreeNode(subObject));

				ComRelease.Release(subObject);
				subObject = null;
			}

			ComRelease.Release(subObjects);
			subObjects = null;

			return group;
		}

		private XElement renderParameter(IBT2Parameter param)
		{
			XElement paramNode;
			IBT2ParameterData pData;
			IBT2ParameterColumns columns;
			IBT2ParameterValues values;

			paramNode = new XElement
			(
				"Element",
				new XAttribute("FullName", param.Fullname),
				new XAttribute("Name", param.Name),
				new XAttribute("Form", getFormFromFullName(param.Fullname)),
				new XAttribute("DataType", (int)param.Data.DataType),
				new XAttribute("Value", TagXBDom.FormatValueForXML(param.Value)),
				new XAttribute("Description", param.Description),
				new XAttribute("Invalid", TagXBDom.FormatValueForXML(param.Invalid)),
				new XAttribute("Disabled", TagXBDom.FormatValueForXML(param.Disabled)),
				new XAttribute("ReadOnly", TagXBDom.FormatValueForXML(param.ReadOnly))
			);

			//Also store the parameter data - Columns and Values
			pData = param.Data;
			columns = pData.Columns;
			values = pData.Values;

			// The references fetched just above are rendered and then released below.
			paramNode.Add(renderConstraintColumns(columns, values));

			ComRelease.Release(values);
			values = null;

			ComRelease.Release(columns);
			columns = null;

			ComRelease.Release(pData);
			pData = null;

			return paramNode;
		}

		private XElement renderConstraintColumns(IBT2ParameterColumns columns, IBT2ParameterValues values)
		{
			XElement colsNode = new XElement
			(
				"Columns",
				new XAttribute("Count", columns.Count),
				new XAttribute("PrimaryColumn", columns.PrimaryColumn)
			);

			for (int i = 0; i < columns.Count; i++)
			{
				IBT2ParameterColumn col = columns[i];
				colsNode.Add(renderConstraintColumn(col, i, values));

				ComRelease.Release(col);
				col = null;
			}

			return colsNode;
		}

		private XElement renderConstraintColumn(IBT2ParameterColumn column, int columnIndex, IBT2ParameterValues values)
		{
			XElement colNode = new XElement
			(
				"Column",
				new XAttribute("Caption", column.Caption),
				new XAttribute("DataType", (int)column.DataType)
			);

			colNode.Add(renderConstraintColumnValues(values, column, columnIndex));

			return colNode;
		}

		private XElement renderConstraintColumnValues(IBT2ParameterValues values, IBT2ParameterColumn column, int columnIndex)
		{
			// Returning null makes XElement.Add skip the child, so a column with no rows gets no
			// Values element.
			if (values.RowCount == 0)
				return null;

			XElement valsNode = new XElement("Values");

			for (int i = 0; i < values.RowCount; i++)
			{
				IBT2ParameterRow valRow = values[i];

				valsNode.Add(renderConstraintColumnValue(valRow, column, columnIndex));

				ComRelease.Release(valRow);
				valRow = null;
			}

			return valsNode;
		}

		private XElement renderConstraintColumnValue(IBT2ParameterRow valueRow, IBT2ParameterColumn column, int columnIndex)
		{
			XElement valNode = new XElement("Value");

			//leave these two lines in place because column caption is coming back
			//  in Spanish within a Spanish Cat. 
			//see case #24565: Incorrect Values Version Info is loaded in the Open XMLs of Spanish Tags (E-cat Check)

			if (column.Caption.ToUpper() == "VALID")
				valNode.Value = TagXBDom.FormatValueForXML(!valueRow.Invalid);
			else
				valNode.Value = TagXBDom.FormatValueForXML(valueRow[columnIndex]);

			return valNode;
		}

		private bool restoreSelectedLineItems(LineItemType lineItemType, PrimusRules rules)
		{
			string lineItemGridFullName;
			string processCommandFullName;
			string allowOverrideQtyFullName;

			switch (lineItemType)
			{
				case LineItemType.Accessory:
					lineItemGridFullName = "Parameters.Public.ctlConfigure.grdSelectedAccessories";
					processCommandFullName = "Parameters.Public.Commands.accAddByPN";
					allowOverrideQtyFullName = "Parameters.Public.Switches.bSupportAccQtyOverride";
					break;
				case LineItemType.Warranty:
					lineItemGridFullName = "Parameters.Public.ctlConfigure.grdSelectedWarranties";
					processCommandFullName = "Parameters.Public.Commands.warAddByPN";
					allowOverrideQtyFullName = "";
					break;
				case LineItemType.BlanketQuoteControls:
					lineItemGridFullName = "Parameters.Public.ctlConfigure.grdSelectedBlanketQuoteControls";
					processCommandFullName = "Parameters.Public.Commands.bqcAddByPN";
					allowOverrideQtyFullName = "";
					break;
				default:
					return false;
			}

			// A tag without the saved grid parameter restores nothing for this type, and the
			// caller falls back to a refresh.
			XElement gridParam = _tagDOM.GetElementRulesParam(lineItemGridFullName);
			if (gridParam == null)
				return false;


			// if the configurator enables override of line item quantities through the grid, make sure we support it
			// for backwards compatibility, assume false (use the Count field). we will find out for sure though below.
			bool overrideQtysInGrid = false;
			// An empty FullName, as for warranties and blanket quote controls, is expected not to
			// exist, leaving quantities off and one item per part number.
			if (rules.ParameterExists(allowOverrideQtyFullName))
				overrideQtysInGrid = (bool)rules.GetParameterValue("Parameters.Public.Switches.bSupportAccQtyOverride");

			// Get a list of all the line item part numbers that are selected
			IEnumerable<string> selectedLineItems = gridParam.Element("Columns").Elements("Column")
				.Where(e => e.Attribute("Caption").Value == "PartNumber")
				.Descendants("Value")
				.Select(e => e.Value);

			if (selectedLineItems.Count() == 0)
				return false;

			// Get a list of all the counts for the line items that are selected
			// or, if this config enables line item qty override through the grid, get it from the grid.
			// (with backwards compatibility to when this field is named Count) otherwise we just have to go with "1"
			string lineItemsToRestore = "";
			// With quantity override on, each entry becomes "PartNumber,Qty", for example
			// "A1,2;B7,1". Without it entries are bare part numbers, for example "A1;B7".
			if (overrideQtysInGrid)
			{
				IEnumerable<int> selectedLineItemCounts = gridParam.Element("Columns").Elements("Column")
					.Where(e => e.Attribute("Caption").Value == "QtyTotal")
					.Descendants("Value")
					.Select(e => Convert.ToInt32(e.Value));

				// Lists need to be same size in order to continue
				if (selectedLineItems.Count() != selectedLineItemCounts.Count())
					return false;

				// Both sequences are lazy LINQ queries, so Count and ElementAt re-walk the XML on
				// each call.
				for (int i = 0; i < selectedLineItems.Count(); i++)
				{
					if (lineItemsToRestore.Length == 0)
						lineItemsToRestore = selectedLineItems.ElementAt(i) + "," + selectedLineItemCounts.ElementAt(i);
					else
						lineItemsToRestore += ";" + selectedLineItems.ElementAt(i) + "," + selectedLineItemCounts.ElementAt(i);
				}
			}
			else
			{
				foreach (string partNumber in selectedLineItems)
				{
					if (lineItemsToRestore.Length == 0)
						lineItemsToRestore = partNumber;
					else
						lineItemsToRestore += ";" + partNumber;
				}				
			}


			// Serialize the line item PartNumber,Count pairs and save them to the process command parameter.
			// Do all the selections at once to preserve them for Mulit-Selection controls
			if (lineItemsToRestore.Length > 0)
			{
				if (rules.ParameterExists(processCommandFullName))
				{
					// All selections are sent in one value so the engine adds them together,
					// keeping multi-selection controls intact.
					rules.SetValue(processCommandFullName, lineItemsToRestore);
					return true;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Utilized to get the Form of a Parameter from its FullName.
		/// </summary>
		/// <param name="fullName">FullName of the Parameter.</param>
		/// <returns>Form that the Parameter resides on.</returns>
		private static String getFormFromFullName(string fullName)
		{
			// The form is the second to last dot separated segment, for example
			// "Parameters.Public.ctlConfigure.grdX" gives "ctlConfigure". A name with no dot gives
			// an empty string.
			String[] nameParts = fullName.Split('.');
			if (nameParts.Count() >= 2)
			{
				return nameParts[nameParts.Count() - 2];
			}

			return "";
		}

		#endregion
	}
}
