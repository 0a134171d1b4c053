using System;
using System.Xml.Linq;
using XBF110;
using XBFU110;

namespace Telvovel.XBF
{
	/// <summary>
	/// Tree node kinds the MIRENO project/tag manager can select.
	/// </summary>
	public enum MIRENONodeType
	{
		Project,
		Unit,
		RulesUnit
	}

	/// <summary>
	/// Return codes in MIRENO replies, as parsed from the reply text.
	/// </summary>
	public enum MIRENOReturnCode
	{
		OK = 0,
		UserCancelled = 1,
		Error = 2
	}

	/// <summary>
	/// Return codes sent with subscriber event notifications.
	/// </summary>
	public enum MIRENOReturnCodeConstants
	{
		mirenoReturnOK = 0,
		mirenoReturnCancel = 1,
		mirenoReturnError = 2
	}

	public partial class XBFrameworkProxy
	{
		/// <summary>
		/// The hosting framework, viewed once through the framework instantiator.
		/// </summary>
		public Framework Framework
		{
			get
			{
				if (_framework == null && !IsDisposed)
				{
					if (_xbfInstantiator == null)
					{
						_xbfInstantiator = new CXBuilder();
					}

					object framework = null;
					_xbfInstantiator.View(ref framework);
					_framework = _xbfInstantiator.Framework;
				}

				return _framework;
			}
		}

		private bool isReportMenuItemActive(string menuItemName)
		{
			if (_productReportMenu == null)
			{
				_productReportMenu = Framework.GetMenu("mnuProductReports");
			}

			return _productReportMenu.IsItemActive(menuItemName);
		}

		/// <summary>
		/// Sends the tags with a prepared SetTags request; a failed send is retried in halves by
		/// SetTagsSplit. Only the reply "0" counts as failure.
		/// </summary>
		private bool SetTags(Request request, XElement tags)
		{
			string xml;
			try
			{
				request.Parameters.Add(VariableTypeConstants.cbXMLType, "tags", tags.ToString());
				xml = _xbMessageSender.SendRequestToMIRENO(request);
			}
			catch (Exception ex)
			{
				return SetTagsSplit(request, tags, ex);
			}

			return xml != "0";
		}
	}
}
