/*
 * Wraps the framework's request/event messaging for one tool, identified by the tool ID given to
 * the constructor. The constructor creates a message sender and a listener bound to that ID. It
 * re-raises the listener's four message kinds through this object's own public events, then
 * subscribes to project/tag events and to whichever report events the report menu has active. Most
 * public methods check IsInitialized, build a named Request with typed parameters, and send it to
 * MIRENO or another owner. The reply string then becomes an XElement, a bool, a string or is
 * ignored. Dispose undoes the setup in reverse, and the report subscription flags recorded at
 * startup decide which report events are unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Telvovel.XBF.Communication;
using XBF110;
using XBSI110;
using Request = XBF110.Request;
using XBFU110;

namespace Telvovel.XBF
{
	public partial class XBFrameworkProxy : XBObject
	{
		#region Fields
		/// <summary>
		/// Set once by the constructor to a non-empty value and exposed through ToolID. Every
		/// subscription and every message sender or listener created here is keyed by it.
		/// </summary>
		private string _toolID = "";

		/// <summary>
		/// Cleared in Dispose; it is not read directly elsewhere in this class.
		/// </summary>
		private Framework _framework;
		/// <summary>
		/// Sends every outgoing request in this class. It is disposed and set to null in Dispose,
		/// so no request method may run after disposal.
		/// </summary>
		protected XBMessageSender _xbMessageSender;
		/// <summary>
		/// Source of incoming custom messages, events, requests and responses. Its subscribe and
		/// unsubscribe calls also manage which framework events reach this tool.
		/// </summary>
		protected XBMessageListener _xbMessageListener;

		/// <summary>
		/// Starts null. When it is non-null at Dispose, it is shut down first and then its COM
		/// reference is released.
		/// </summary>
		private CXBuilder _xbfInstantiator = null;

		/// <summary>
		/// COM object released in Dispose when non-null.
		/// </summary>
		private Menu _productReportMenu = null;
		/// <summary>
		/// Report subscription flags, each recorded from the report menu state at construction.
		/// unsubscribeToReportManagerEvents reads the same flags, so it removes exactly the report
		/// events that were added, even if the menu state changes later.
		/// </summary>
		private bool _subscribeReportAcoustics;
		private bool _subscribeReportCertDwg;
		private bool _subscribeReportCoverSheet;
		private bool _subscribeReportEquipmentSchedule;
		private bool _subscribeReportGuideSpecs;
		private bool _subscribeReportPerfSummary;
		private bool _subscribeReportTemplateDXF;
		private bool _subscribeReportUnit;
		private bool _subscribeReportWiringDiagram;

		#endregion

		#region Constructors
		/// <summary>
		/// Wires this proxy into the framework for the given tool. A null or empty toolID is
		/// rejected before any messaging object is created.
		/// </summary>
		public XBFrameworkProxy(string toolID)
		{
			// An empty string is rejected here too, with ArgumentNullException, because the ID is
			// later used as both subscriber and publisher key.
			if (string.IsNullOrEmpty(toolID))
			{
				throw new ArgumentNullException("toolID");
			}

			_toolID = toolID;

			// The sender is created first because the listener takes it as a constructor argument.
			_xbMessageSender = new XBMessageSender(Framework, ToolID);
			_xbMessageListener = new XBMessageListener(Framework, ToolID, _xbMessageSender);

			// The four handlers are attached before any subscription is made, so events delivered
			// once subscribed already have a handler to reach.
			_xbMessageListener.ReceivedCustomMsg += handleXBCustomMsg;
			_xbMessageListener.ReceivedEvent += handleXBEvent;
			_xbMessageListener.ReceivedRequest += handleXBRequest;
			_xbMessageListener.ReceivedResponse += handleXBResponse;

			// MIRENO11 project/tag events are subscribed first, then the RMB11 report events,
			// whose set depends on menu state.
			subscribeToMIRENOEvents();
			subscribeToReportManagerEvents();
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// Runs its body once, while IsDisposed is false. Managed cleanup of subscriptions,
		/// handlers, listener and sender runs only when disposing is true. COM releases and field
		/// clearing run in both cases, and base.Dispose runs even if a step throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				try
				{
					if (disposing)
					{
						// Unsubscribing has to happen before the listener is disposed, because
						// unsubscribing is carried out through that listener.
						unsubscribeToAllEvents();

						_xbMessageListener.ReceivedCustomMsg -= handleXBCustomMsg;
						_xbMessageListener.ReceivedEvent -= handleXBEvent;
						_xbMessageListener.ReceivedRequest -= handleXBRequest;
						_xbMessageListener.ReceivedResponse -= handleXBResponse;

						// The listener is disposed before the sender it was given at construction.
						_xbMessageListener.Dispose();

						_xbMessageSender.Dispose();
					}

					// These fields are cleared even on the finalizer path, so later calls on this
					// object fail on a null sender or listener.
					_xbMessageListener = null;
					_xbMessageSender = null;

					if (_productReportMenu != null)
					{
						ComRelease.Release(_productReportMenu);
						_productReportMenu = null;
					}

					// The instantiator is shut down before its COM reference is released, so it
					// can still act on the call.
					if (_xbfInstantiator != null)
					{
						// this unloads the XB forms
						bool cancel = true;
						// cancel is passed by reference as true and the value it comes back with
						// is not read.
						_xbfInstantiator.ShutDown(ref cancel);

						ComRelease.Release(_xbfInstantiator);
						_xbfInstantiator = null;
					}

					_framework = null;
				}
				finally
				{
					// Placing the base call in finally lets the base class record disposal even
					// when releasing a COM object throws.
					base.Dispose(disposing);
				}
			}
		}
		#endregion

		/// <summary>
		/// True only when the base is initialized, Framework is non-null, and both the sender and
		/// the listener report initialized. The request methods below check this before building
		/// anything.
		/// </summary>
		public override bool IsInitialized
		{
			get
			{
				return (
					base.IsInitialized &&
					Framework != null &&
					_xbMessageSender.IsInitialized &&
					_xbMessageListener.IsInitialized);
			}
		}

		/// <summary>
		/// Returns the ToolID that was provided when the object was constructed. This is
		/// equivalent to the proxy objects framework ObmID.
		/// </summary>
		public string ToolID
		{
			get
			{
				return _toolID;
			}
		}

		/// <summary>
		/// Returns the Telvovel Framework logged-in User's level, parsed from the profile ID.
		/// </summary>
		public ECatUserLevel GetECatUserLevel()
		{
			// The same guard opens most public methods in this class. It throws
			// InvalidOperationException naming the calling method and the concrete type.
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			IProfile profile;
			ECatUserLevel ecatUserLevel;

			// A failing cast of Framework to IProfile, or a profile ID that does not parse, both
			// land in the catch and give OrdinaryUser rather than an exception.
			try
			{
				profile = (IProfile)Framework;
				// Enum.Parse is case-sensitive by default and accepts either a member name or a
				// numeric string. An ID that matches neither throws and falls back to
				// OrdinaryUser.
				ecatUserLevel = (ECatUserLevel)Enum.Parse(typeof(ECatUserLevel), profile.ID);
			}
			catch (Exception)
			{
				// some users have aliases, just treat them as ordinary users.
				ecatUserLevel = ECatUserLevel.OrdinaryUser;
			}

			return ecatUserLevel;
		}

		/// <summary>
		/// Gets the Application Directory (bin) for the Framework Server
		/// </summary>
		public string GetFrameworkBinPath()
		{
			// With no framework the result is an empty string, which GetBuilderBinPath treats as
			// "no path".
			if (Framework == null)
			{
				return "";
			}

			return Framework.BinPath;
		}

		/// <summary>
		/// Gets the path to the Builder folder for the specified (PDSG) publication/ version.
		/// E20-II\90205\CODE
		/// </summary>
		/// <param name="pdsg">The PDSG publication/version code for example "120100"</param>
		/// <returns>The path to the local object/ annotation definitions</returns>
		public string GetBuilderBinPath(string pdsg)
		{
			// For example, with a bin path of C:\Apps\bin and pdsg 120100 the result is
			// C:\E20-II\120100\CODE. Only the drive root of the bin path is kept.
			string bin = GetFrameworkBinPath();
			if (bin.Length == 0)
			{
				return "";
			}

			// A relative bin path has an empty root, so the combined result is then relative too.
			string drive = Path.GetPathRoot(bin);
			return Path.Combine(drive, "E20-II", pdsg, "CODE");
		}

		/// <summary>
		/// Gets full details of the specified Project.
		/// </summary>
		public XElement GetProjectInfo(string projectName)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			// 'build request
			Request request = new Request();
			// The request name chooses the MIRENO operation, and each parameter is added with its
			// variable type, its name and its value.
			request.RequestName = "GetProjectInfo";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);

			// 'send back to originator
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			// An empty or null reply gives a null result rather than an exception. A malformed
			// reply makes XElement.Parse throw.
			XElement results = XElementFromXML(xml);
			return results;
		}

		/// <summary>
		/// Same flow as GetProjectInfo but without parameters. It returns null when MIRENO sends
		/// back nothing.
		/// </summary>
		public XElement GetProjectList()
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "GetProjectList";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;

			// 'send back to originator
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			XElement results = XElementFromXML(xml);
			return results;
		}
		
		/// <summary>
		/// When no tool ID is supplied the literal "none" is sent.
		/// </summary>
		public XElement GetOptionData(string toolID = "none")
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "GetOptionData";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "toolID",
				toolID);
		
			// 'send back to originator
			string xml = _xbMessageSender.SendRequestToOwner(request, "XBTM10");
			XElement results = XElementFromXML(xml);
			return results;
		}

		public XElement GetTagList(string projectName, string pdsgFilter = "")
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			// Only an empty filter becomes "*". A null filter is passed through unchanged.
			if (pdsgFilter == "")
			{
				pdsgFilter = "*";
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "GetTagList";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsgFilter",
				pdsgFilter);

			// 'send back to originator
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			XElement results = XElementFromXML(xml);
			return results;
		}

		/// <summary>
		/// This method will handle all the methods that open new tags. 
		/// </summary>
		/// <param name="tagIDs"></param>
		public XElement GetTags(
			string projectName,
			string pdsg,
			List<int> tagIDs = null,
			IEnumerable<string> pnFilters = null,
			string sqlOrderByClause = "")
		{
			// projectName and pdsg must be non-empty. The order clause may be empty but not null,
			// and tagIDs and pnFilters may be null.
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(projectName))
			{
				throw new ArgumentNullException("projectName");
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			if (sqlOrderByClause == null)
			{
				throw new ArgumentNullException("sqlOrderByClause");
			}

			// For example, tagIDs [2, 5] with pnFilters ["23"] gives "( lTagID IN ( 2, 5 ) ) AND (
			// PartNumber LIKE '23*' )". With neither list given, an empty filter is sent.
			string sqlWhereFilter = buildGetTagsWhereClauseSQL(
				tagIDs: tagIDs,
				pnFilters: pnFilters);

			// 'build request
			Request request = new Request();
			request.RequestName = "GetTags";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "sqlWhereFilter",
				sqlWhereFilter);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "sqlOrderBy",
				sqlOrderByClause);

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			XElement results = XElementFromXML(xml);
			return results;
		}

		/// <summary>
		/// Opens requested project in builder.
		/// </summary>
		/// <param name="pdsg"></param>
		/// <param name="projectName"></param>
		/// <param name="pdsgFilter"></param>
		/// <returns>Success</returns>
		public bool ProjectOpen(string pdsg, string projectName = "", string pdsgFilter = "", bool updateUI = true)
		{
			// Opens the project through MIRENO. pdsg is required, while projectName and pdsgFilter
			// may be empty.
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "ProjectOpen";
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsgFilter",
				pdsgFilter);
			// Booleans are sent as the strings "-1" for true and "0" for false. The same encoding
			// is used wherever this class sends a flag.
			request.Parameters.Add(VariableTypeConstants.cbStringType, "updateUI",
				(updateUI) ? "-1" : "0");

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			// Only the exact reply "0" means failure. Any other reply, including null or empty,
			// counts as success.
			if (xml == "0")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Saves request project to name.
		/// </summary>
		public bool ProjectSave(int projectID,
			string projectName,
			string pdsg, XElement tags)
		{
			// projectName, pdsg and tags are all required. The tag set is serialized to XML text
			// for the request.
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(projectName))
			{
				throw new ArgumentNullException("projectName");
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			if (tags == null)
			{
				throw new ArgumentNullException("tags");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "ProjectSave";
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			// The tags element is sent as its full XML text, root element included.
			request.Parameters.Add(VariableTypeConstants.cbXMLType, "tags",
				tags.ToString());

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			// Convert.ToBoolean gives false for null and accepts "True" or "False" in any case.
			// Any other reply, such as "-1" or "0", throws FormatException.
			return Convert.ToBoolean(xml);
		}

		/// <summary>
		/// Asks MIRENO to refresh the tag tree for one project. The result follows the same rule as
		/// ProjectOpen, where only "0" is false.
		/// </summary>
		public bool RefreshTagsInTree(string pdsg, int projectID)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			// Project IDs must be positive, so 0 and negatives are rejected before anything is
			// sent.
			if (projectID <= 0)
			{
				throw new ArgumentOutOfRangeException("projectID");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "RefreshTagsInTree";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbBooleanType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID);

			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			if (xml == "0")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Validates its inputs and prepares a SetTags request carrying projectName and pdsg. It
		/// then hands the request and the whole tag set to the overload that takes a Request.
		/// </summary>
		public bool SetTags(string projectName,
			string pdsg, XElement tags)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(projectName))
			{
				throw new ArgumentNullException("projectName");
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			if (tags == null)
			{
				throw new ArgumentNullException("tags");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "SetTags";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);

			// The request built here carries only project and pdsg, and the overload receives the
			// tags separately.
			return SetTags(request, tags);
		}

		/// <summary>
		/// Retries a failed tag update by halving the tag set and sending each half through
		/// SetTags(Request, XElement) with the same request. Halves can fail again and be split
		/// further, until a single tag still fails and the original exception is thrown.
		/// </summary>
		private bool SetTagsSplit(Request request,
			XElement tags,
			Exception ex)
		{
			// Only direct TAG children are counted and split, and any other children of the tags
			// element are dropped from both halves.
			int tagCount = tags.Elements("TAG").Count();
			// A single tag cannot be split further, so the exception passed in is rethrown. A
			// throw statement with an exception variable resets its stack trace to this point.
			if (tagCount == 1)
			{
				// 'splitting failed
				throw ex;
			}

			// 'build request
			XElement tagsPart1 = new XElement("TAGS", tags.Elements("TAG")
				.Take(tagCount / 2));


			// With 5 tags, 5 / 2 = 2 go in the first part and the remaining 3 in the second. The
			// second part is sent only if the first returns true.
			if (!SetTags(request, tagsPart1))
			{
				return false;
			}

			// Skip uses the same tagCount / 2 as Take, so the two parts together hold every TAG
			// exactly once.
			XElement tagsPart2 = new XElement("TAGS", tags.Elements("TAG")
				.Skip(tagCount / 2));

			if (!SetTags(request, tagsPart2))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Asks MIRENO to select a tree node of the given type. Project and tag IDs default to 0
		/// when not relevant, and the reply is not used.
		/// </summary>
		public void SelectMIRENONode(MIRENONodeType nodeType,
			string pdsg, int projectID = 0, int tagID = 0,
			bool silentNodeSelect = false)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "SelectMIRENONode";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbStringType;
			// The node type is sent by its enum member name, not its number.
			request.Parameters.Add(VariableTypeConstants.cbStringType, "NodeType",
				nodeType.ToString());
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "tagID",
				tagID);

			string results = _xbMessageSender.SendRequestToMIRENO(request);
		}

		public XElement TagCopy(
			string pdsg,
			string projectName,
			int projectID,
			string tagName = "",
			string newTagName = "",
			bool updateUI = true)
		{
			// The project is opened first without updating the UI, with pdsg passed as the pdsg
			// filter too. ProjectOpen also applies the initialization and pdsg checks.
			bool updateUIOnOpen = false;
			// ApplicationException is thrown only when ProjectOpen sees the reply "0".
			if (!this.ProjectOpen(pdsg, projectName, pdsg, updateUIOnOpen))
			{
				throw new ApplicationException(string.Format(
					"Framework was unable to open Project {0}", projectName));
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "TagCopy";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "tagName",
				tagName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "newTagName",
				newTagName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "updateUI",
				updateUI ? "-1" : "0");

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			// Convert the returned XML string back into an object.
			XElement results = XElementFromXML(xml);

			return results;
		}

		/// <summary>
		/// Deletes either one named tag or the current selection in MIRENO. It returns true only
		/// when the reply parses as MIRENOReturnCode.OK.
		/// </summary>
		public bool TagDelete(
			string pdsg,
			string projectName,
			string tagName = null,
			bool multiSelect = true,
			bool updateUI = true)
		{
			bool updateUIOnOpen = false;
			if (!this.ProjectOpen(pdsg, projectName, pdsg, updateUIOnOpen))
			{
				throw new ApplicationException(string.Format(
					"Framework was unable to open Project {0}", projectName));
			}

			XElement tagList = null;
			// A named tag is described as a one-element TAGS list with fixed DATATYPE 0 and
			// TABLENAME TagData, using the layout shown below.
			if (!string.IsNullOrEmpty(tagName))
			{
				//<TAGS>
				//    <TAG>
				//        <PDSG>14050</PDSG>
				//        <NAME>Ext_1_1</NAME>
				//        <DATATYPE>0</DATATYPE> 
				//        <TABLENAME>TagData</TABLENAME>
				//    </TAG>
				//</TAGS>
				tagList = new XElement(
					"TAGS",
					new XElement(
						"TAG",
						new object[] {
							new XElement("PDSG", pdsg),
							new XElement("NAME", tagName),
							new XElement("DATATYPE", "0"),
							new XElement("TABLENAME", "TagData")
							}
					)
				);
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "TagDelete";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			// The request carries either the explicit tag list or the multiSelect flag, never
			// both. multiSelect is ignored whenever a tag name is given.
			if (tagList != null)
			{
				request.Parameters.Add(VariableTypeConstants.cbXMLType, "tagList",
					tagList.ToString());
			}
			else
			{
				request.Parameters.Add(VariableTypeConstants.cbBooleanType, "multiSelect",
					multiSelect ? "-1" : "0");
			}
			request.Parameters.Add(VariableTypeConstants.cbBooleanType, "updateUI",
				updateUI ? "-1" : "0");

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			// Convert the returned XML string back into an object.
			MIRENOReturnCode result;
			// The reply is parsed as a MIRENOReturnCode name or number. Only OK gives true; a cancel,
			// an error, an unparsable reply or a null reply all give false.
			if (Enum.TryParse(xml, out result))
			{
				switch (result)
				{
					case MIRENOReturnCode.UserCancelled:
						// 'tag delete cancelled by user
						return false;

					case MIRENOReturnCode.OK:
						// 'tag deleted successfully
						return true;

					case MIRENOReturnCode.Error:
						// 'error occurred deleting tag
						return false;
				}
			}

			return false; // handles null return value in example
		}

		/// <summary>
		/// This function uses the Tag New API to create a new tag for the database matching. 
		/// If the tag name already exists it will append the next highest number for the 
		/// new tag. The difference with this function is that it will update UI.
		/// </summary>
		/// <param name="pdsg"></param>
		/// <param name="projectID"></param>
		public void TagNewToBuilder(string pdsg, int projectID,
			string newTagName, string tagNamePrefix = "")
		{
			// Unlike TagNew, this sends a ProcessSubscriberEvent notification rather than a direct
			// TagNew request. The reply is not used.
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			// Project IDs must be positive, and zero or negatives are rejected here.
			if (projectID <= 0)
			{
				throw new ArgumentNullException("projectID");
			}

			// 'build event notification request
			XBF110.Request request = this.buildEventNotificationRequest(
				"TagNew",
				EventObjectTypeConstants.cbCustomViewControl,
				EventConstants.cbSelect);

			// These parameters are appended after the fixed event parameters from
			// buildEventNotificationRequest. The notification is then sent to the owner whose ID
			// is the pdsg value.
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "newTagName",
				newTagName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "tagNamePrefix",
				tagNamePrefix);

			// 'send back to MIRENO
			string results = _xbMessageSender.SendRequestToOwner(request, pdsg);
		}

		/// <summary>
		/// This function uses the Tag New API to create a new tag for the database matching. 
		/// If the tag name already exists it will append the next highest number for the 
		/// new tag. 
		/// </summary>
		/// <param name="pdsg"></param>
		/// <param name="projectName"></param>
		/// <param name="tagName"></param>
		/// <param name="data"></param>
		/// <param name="tagNamePrefix"></param>
		public void TagNew(string pdsg, string projectName,
			string tagName, string data = "", string tagNamePrefix = "")
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			if (string.IsNullOrEmpty(projectName))
			{
				throw new ArgumentNullException("projectName");
			}

			// pdsg, projectName and tagName are required, while data and tagNamePrefix are
			// optional.
			if (string.IsNullOrEmpty(tagName))
			{
				throw new ArgumentNullException("tagName");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "TagNew";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "tagName",
				tagName);
			// Optional parameters are left out of the request entirely when empty, rather than
			// sent as empty strings.
			if (!string.IsNullOrEmpty(data))
			{
				request.Parameters.Add(VariableTypeConstants.cbXMLType, "data",
					data);
			}
			if (!string.IsNullOrEmpty(tagNamePrefix))
			{
				request.Parameters.Add(VariableTypeConstants.cbStringType, "tagNamePrefix",
					tagNamePrefix);
			}

			// 'send back to MIRENO
			string results = _xbMessageSender.SendRequestToMIRENO(request);
		}

		/// <summary>
		/// Opens requested tag in Tag Builder.
		/// </summary>
		/// <param name="pdsg"></param>
		/// <param name="projectName"></param>
		/// <param name="pdsgFilter"></param>
		/// <returns>Success</returns>
		public bool TagOpen(string pdsg, string projectName, string pdsgFilter = "", bool updateUI = true)
		{
			// Opens a tag by building a request with the same name and parameters as ProjectOpen.
			// It returns false only for the reply "0".
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "ProjectOpen";
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsgFilter",
				pdsgFilter);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "updateUI",
				(updateUI) ? "-1" : "0");

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			if (xml == "0")
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// This function uses the tag rename method to change tag name in
		/// the database and populate the changed name at the front and back
		/// end. It also syncs the tag name with the DVoiceReg table and the
		/// name reference in the telvovel_report_manager table.
		/// </summary>
		/// <param name="pdsg"></param>
		/// <param name="projectName"></param>
		/// <param name="projectID"></param>
		/// <param name="tagName"></param>
		/// <param name="newTagName"></param>
		/// <param name="updateUI"></param>
		/// <returns>The newly created tag name. Otherwise, it is an empty string.</returns>
		public string TagRename(
			string pdsg,
			string projectName,
			int projectID,
			string tagName = null,
			string newTagName = null,
			bool updateUI = true)
		{
			// As with TagCopy and TagDelete, the project is opened without a UI update before the
			// rename is sent.
			bool updateUIOnOpen = false;
			if (!this.ProjectOpen(pdsg, projectName, pdsg, updateUIOnOpen))
			{
				throw new ApplicationException(string.Format(
					"Framework was unable to open Project {0}", projectName));
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "TagRename";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "tagName",
				tagName);
			// With no new name the parameter is left out of the request, leaving the choice of
			// name to MIRENO.
			if (!string.IsNullOrEmpty(newTagName))
			{
				request.Parameters.Add(VariableTypeConstants.cbStringType, "newTagName",
					newTagName);
			}
			request.Parameters.Add(VariableTypeConstants.cbStringType, "updateUI",
				updateUI ? "-1" : "0");

			// 'send back to MIRENO
			string xml = _xbMessageSender.SendRequestToMIRENO(request);

			// An empty reply yields an empty string without parsing, and XElementFromXML would
			// otherwise return null for it anyway.
			if (string.IsNullOrEmpty(xml))
			{
				return string.Empty;
			}

			XElement results = XElementFromXML(xml);
			if (results != null)
			{
				// The first TagName element anywhere in the reply, or the root itself, supplies
				// the result. For example, <Result><TagName>Ext_1_2</TagName></Result> returns
				// "Ext_1_2".
				XElement result = results
					.DescendantsAndSelf("TagName")
					.FirstOrDefault();

				if (result != null)
				{
					return result.Value;
				}

				return string.Empty;
			}

			return string.Empty;
		}

		/// <summary>
		/// This method allows to update the dirty and valid status of a tag.
		/// Using this you can inform the tag builder that the tag does not need
		/// to be resaved or it is no longer marked valid.
		/// </summary>
		/// <param name="pdsg"></param>
		/// <param name="projectName"></param>
		/// <param name="projectID"></param>
		/// <param name="tagID"></param>
		/// <param name="isDirty"></param>
		/// <param name="isValid"></param>
		/// <param name="updateUI">Should this request update the UI in Tag Builder.
		/// Default is True.</param>
		public void UpdateTag(string pdsg, string projectName,
			int projectID, int tagID, bool isDirty, bool isValid,
			string version, bool updateUI = true)
		{
			// Sends a tag's dirty and valid state to the tag builder. projectName and pdsg must be
			// non-empty, and the reply is not read.
			if (!IsInitialized)
			{
				throw new InvalidOperationException(
					string.Format("Method {0} invalid.  {1} is not initialized.",
						MethodBase.GetCurrentMethod().Name,
						GetType().Name));
			}

			if (string.IsNullOrEmpty(projectName))
			{
				throw new ArgumentNullException("projectName");
			}

			if (string.IsNullOrEmpty(pdsg))
			{
				throw new ArgumentNullException("pdsg");
			}

			// 'build request
			Request request = new Request();
			request.RequestName = "UpdateTag";
			request.ReturnType = VariableTypeConstants.cbStringType;
			request.Parameters.Add(VariableTypeConstants.cbStringType, "pdsg",
				pdsg);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectName",
				projectName);
			// IDs are sent as decimal strings here, while other methods pass the int itself.
			request.Parameters.Add(VariableTypeConstants.cbStringType, "projectID",
				projectID.ToString());
			request.Parameters.Add(VariableTypeConstants.cbStringType, "tagID",
				tagID.ToString());
			request.Parameters.Add(VariableTypeConstants.cbStringType, "dirty",
				(isDirty) ? "-1" : "0");
			request.Parameters.Add(VariableTypeConstants.cbStringType, "valid",
				(isValid) ? "-1" : "0");
			request.Parameters.Add(VariableTypeConstants.cbStringType, "version",
				version);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "updateUI",
				updateUI ? "-1" : "0");

			// 'send back to originator
			_xbMessageSender.SendRequestToMIRENO(request);
		}

		/// <summary>
		/// Raised through onTagRenamed.
		/// </summary>
		public event EventHandler<EventArgs> TagRenamed;

		/// <summary>
		/// Invokes the handlers synchronously on the caller's thread, with this proxy as sender,
		/// and does nothing when none are attached.
		/// </summary>
		protected void onTagRenamed(EventArgs e)
		{
			if (TagRenamed != null)
			{
				TagRenamed(this, e);
			}
		}

		public event EventHandler<XBMessageEventArgs> ReceivedCustomMsg;

		/// <summary>
		/// Called by handleXBCustomMsg, and re-raises the listener's event with this proxy as
		/// sender. The next three methods follow the same pattern for events, requests and
		/// responses.
		/// </summary>
		protected void onReceivedCustomMsg(XBMessageEventArgs e)
		{
			if (ReceivedCustomMsg != null)
			{
				ReceivedCustomMsg(this, e);
			}
		}

		public event EventHandler<XBMessageEventArgs> ReceivedEvent;

		protected void onReceivedEvent(XBMessageEventArgs e)
		{
			if (ReceivedEvent != null)
			{
				ReceivedEvent(this, e);
			}
		}

		public event EventHandler<XBMessageEventArgs> ReceivedRequest;

		protected void onReceivedRequest(XBMessageEventArgs e)
		{
			if (ReceivedRequest != null)
			{
				ReceivedRequest(this, e);
			}
		}

		public event EventHandler<XBMessageEventArgs> ReceivedResponse;

		protected void onReceivedResponse(XBMessageEventArgs e)
		{
			if (ReceivedResponse != null)
			{
				ReceivedResponse(this, e);
			}
		}

		#region Helpers
		/// <summary>
		/// Builds a WHERE clause filter predicate based on the specified pnFilters and
		/// tagIDs. Individual values are 'AND'-d, matches any value 'OR'-d with other
		/// values in clause.
		/// </summary>
		/// <param name="pnFilters">Coils, Cabinets, Family?</param>
		/// <param name="tagIDs">ObjectNode TagIDs</param>
		private static String buildGetTagsWhereClauseSQL(
			List<int> tagIDs = null,
			IEnumerable<string> pnFilters = null)
		{
			// Null lists are treated as empty, so calling with neither list gives an empty
			// predicate.
			if (tagIDs == null)
			{
				tagIDs = new List<int>();
			}

			if (pnFilters == null)
			{
				pnFilters = new List<string>();
			}

			string predicate = "";

			//  ( lTagID = 2 )
			string tagIDValues = "";
			// IDs are joined with ", ". For example, [2, 5, 9] becomes "( lTagID IN ( 2, 5, 9 )
			// )", and an empty list adds nothing.
			foreach (int tagID in tagIDs)
			{
				if (tagIDValues.Length == 0)
				{
					tagIDValues = tagID.ToString();
				}
				else
				{
					tagIDValues += ", " + tagID.ToString();
				}
			}
			if (tagIDValues.Length > 0)
			{
				tagIDValues = "( lTagID IN ( " + tagIDValues + " ) )";
			}


			//  ( PartNumber LIKE '23*' OR PartNumber LIKE '33' )
			string pnFilterValues = "";
			foreach (string pnFilter in pnFilters)
			{
				// Each filter is a prefix match ending in *. Single quotes are doubled, so O'B
				// becomes 'O''B*', and a null filter becomes '*', which matches every part number.
				string values = "PartNumber LIKE '" + (pnFilter ?? "").Replace("'", "''") + "*'";
				if (pnFilterValues.Length == 0)
				{
					pnFilterValues = values;
				}
				else
				{
					pnFilterValues += " OR " + values;
				}
			}
			if (pnFilterValues.Length > 0)
			{
				pnFilterValues = "( " + pnFilterValues + " )";
			}

			// When both groups exist they are joined by AND. When only one exists it is the whole
			// predicate.
			if (tagIDValues.Length > 0)
			{
				predicate = tagIDValues;
			}

			if (pnFilterValues.Length > 0)
			{
				if (predicate.Length > 0)
				{
					predicate += " AND " + pnFilterValues;
				}
				else
				{
					predicate = pnFilterValues;
				}
			}

			return predicate;
		}
		#endregion

		#region Group Framework Subscription Subroutines
		/// <summary>
		/// Subscribes events for standard Telvovel Framework form toolbar navigation events.
		/// This applies to Project and Tag management events.
		/// </summary>
		/// <remarks>Please also see <c>unsubscribeToAllEvents()</c> for related state management logic.</remarks>
		private void subscribeToMIRENOEvents()
		{
			// 'MIRENO11 - Project/Tag Manager
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "CloseBuilder", false, "MIRENO11");
			// All sixteen MIRENO11 events are subscribed without condition. Teardown removes them
			// with a single UnsubscribeToAllEvents call for MIRENO11.
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ExitFramework", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectArchive", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectDelete", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectEdit", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectNew", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectOpen", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectRename", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectRetrieve", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectSave", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "ProjectSaveAs", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "TagCopy", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "TagDelete", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "TagNew", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "TagOpen", false, "MIRENO11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "TagRename", false, "MIRENO11");
		}

		/// <summary>
		/// Subscribes RMB11 report events. Each menu-dependent event is added only if its menu item
		/// is active, and two events are added unconditionally.
		/// </summary>
		private void subscribeToReportManagerEvents()
		{
			// The menu state is read once and kept in fields, so teardown mirrors this exact set
			// even if the menu changes afterwards.
			_subscribeReportAcoustics = isReportMenuItemActive("mnuAcousticData");
			_subscribeReportCertDwg = isReportMenuItemActive("mnuCertifiedDrawing");
			_subscribeReportCoverSheet = isReportMenuItemActive("mnuProdCover");
			_subscribeReportEquipmentSchedule = isReportMenuItemActive("mnuEquipmentSchedule");
			_subscribeReportGuideSpecs = isReportMenuItemActive("mnuGuideSpecifications");
			_subscribeReportPerfSummary = isReportMenuItemActive("mnuProdPerformance");
			_subscribeReportTemplateDXF = isReportMenuItemActive("mnuTemplate");
			_subscribeReportUnit = isReportMenuItemActive("mnuUnitReport");
			_subscribeReportWiringDiagram = isReportMenuItemActive("mnuFieldWiringDiagram");

			// 'RMB11 - Report Manager
			if (_subscribeReportAcoustics)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "AcousticData", false, "RMB11");
			}
			if (_subscribeReportCertDwg)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "CertifiedDrawing", false, "RMB11");
			}
			if (_subscribeReportCoverSheet)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "SubmittalCoverSheet", false, "RMB11");
			}
			if (_subscribeReportEquipmentSchedule)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "EquipmentSchedule", false, "RMB11");
			}
			if (_subscribeReportGuideSpecs)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "GuideSpecifications", false, "RMB11");
			}
			if (_subscribeReportPerfSummary)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "OutputPerformanceSummary", false, "RMB11");
			}
			if (_subscribeReportTemplateDXF)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "TemplateDXF", false, "RMB11");
			}
			if (_subscribeReportUnit)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "UnitReport", false, "RMB11");
			}
			if (_subscribeReportWiringDiagram)
			{
				this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "FieldWiringDiagram", false, "RMB11");
			}
			// BuildSubmittal and WSH50mnuDetPerfRpt do not depend on any menu flag. They are
			// likewise removed unconditionally in unsubscribeToReportManagerEvents.
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "BuildSubmittal", false, "RMB11");
			this._xbMessageListener.SubscribeToEvent(this.ToolID, this.ToolID, "WSH50mnuDetPerfRpt", false,
				"RMB11");
		}

		/// <summary>
		/// Removes all specific event subscriptions for standard Telvovel Framework form
		/// toolbar navigation events. This applies to Project and Tag management events.
		/// </summary>
		/// <remarks>
		/// Please also see <c>subscribeToMIRENOEvents()</c> for related state management
		/// logic.
		/// </remarks>
		private void unsubscribeToAllEvents()
		{
			// MIRENO11 events are removed in one call for this tool. Report events are removed one by
			// one because only some of them were subscribed.
			this._xbMessageListener.UnsubscribeToAllEvents(this.ToolID, this.ToolID, "MIRENO11");

			unsubscribeToReportManagerEvents();
		}
		/// <summary>
		/// Mirrors subscribeToReportManagerEvents using the stored flags. Any new report event
		/// added there needs a matching flag check here.
		/// </summary>
		private void unsubscribeToReportManagerEvents()
		{
			if (_subscribeReportAcoustics)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "AcousticData", "RMB11");
			}
			if (_subscribeReportCertDwg)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "CertifiedDrawing", "RMB11");
			}
			if (_subscribeReportCoverSheet)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "SubmittalCoverSheet", "RMB11");
			}
			if (_subscribeReportEquipmentSchedule)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "EquipmentSchedule", "RMB11");
			}
			if (_subscribeReportGuideSpecs)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "GuideSpecifications", "RMB11");
			}
			if (_subscribeReportPerfSummary)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "OutputPerformanceSummary", "RMB11");
			}
			if (_subscribeReportTemplateDXF)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "TemplateDXF", "RMB11");
			}
			if (_subscribeReportUnit)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "UnitReport", "RMB11");
			}
			if (_subscribeReportWiringDiagram)
			{
				this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "FieldWiringDiagram", "RMB11");
			}
			this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "BuildSubmittal", "RMB11");
			this._xbMessageListener.UnsubscribeToEvent(this.ToolID, this.ToolID, "WSH50mnuDetPerfRpt", "RMB11");
		}
		#endregion

		#region Group Framework Means of Conversion
		/// <summary>
		/// A null or empty string gives an empty XDocument instead of an exception, while malformed
		/// XML still throws.
		/// </summary>
		private XDocument XDocFromXML(string xml)
		{
			if (xml == null || xml.Length == 0)
			{
				return new XDocument();
			}

			return XDocument.Parse(xml);
		}
		/// <summary>
		/// Used by the request methods to turn replies into XElements. It returns null for a null
		/// or empty reply, so callers of GetProjectInfo, GetTags and the like must allow for a null
		/// result.
		/// </summary>
		private XElement XElementFromXML(string xml)
		{
			if (xml == null || xml.Length == 0)
			{
				return null;
			}

			return XElement.Parse(xml);
		}
		#endregion

		#region XBF Utility Methods

		/// <summary>
		/// Builds generic link back event notification to tag builder
		/// </summary>
		/// <param name="eventName"></param>
		/// <param name="eventObjectType"></param>
		/// <param name="eventType"></param>
		/// <param name="eventNotificationType"></param>
		/// <param name="returnCode"></param>
		/// <param name="cancel"></param>
		private Request buildEventNotificationRequest(
			string eventName,
			EventObjectTypeConstants eventObjectType,
			EventConstants eventType,
			string eventNotificationType = "PRE",
			MIRENOReturnCodeConstants returnCode = MIRENOReturnCodeConstants.mirenoReturnOK,
			bool cancel = false)
		{
			// 'build request
			Request request = new Request();

			// Every notification from this builder goes out as a ProcessSubscriberEvent request.
			// The event name, type and notification details travel as parameters.
			request.RequestName = "ProcessSubscriberEvent";
			request.RequestType = RequestTypeConstants.cbRetrieveData;
			request.ReturnType = VariableTypeConstants.cbXMLType;
			// All six parameters are added read-only. Defaults give a PRE notification with
			// returnCode mirenoReturnOK and cancel false.
			request.Parameters.Add(VariableTypeConstants.cbStringType, "EventObjectName",
				eventName, readOnly: true);
			request.Parameters.Add(VariableTypeConstants.cbLongType, "EventObjectType",
				eventObjectType, readOnly: true);
			request.Parameters.Add(VariableTypeConstants.cbLongType, "EventType",
				eventType, readOnly: true);
			request.Parameters.Add(VariableTypeConstants.cbBooleanType, "cancel",
				cancel, readOnly: true);
			request.Parameters.Add(VariableTypeConstants.cbStringType, "EventNotificationType",
				eventNotificationType, readOnly: true);
			request.Parameters.Add(VariableTypeConstants.cbLongType, "returnCode",
				returnCode, readOnly: true);
			return request;
		}
		#endregion

		#region Event/ Message Handlers
		/// <summary>
		/// Each listener handler forwards its arguments unchanged to the matching on... method,
		/// which re-raises them with this proxy as sender.
		/// </summary>
		private void handleXBCustomMsg(object sender, XBMessageEventArgs e)
		{
			onReceivedCustomMsg(e);
		}

		private void handleXBEvent(object sender, XBMessageEventArgs e)
		{
			onReceivedEvent(e);
		}

		private void handleXBRequest(object sender, XBMessageEventArgs e)
		{
			onReceivedRequest(e);
		}

		private void handleXBResponse(object sender, XBMessageEventArgs e)
		{
			onReceivedResponse(e);
		}
		#endregion
	}
}
