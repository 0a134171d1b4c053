/*
 * Sends requests for one tool through a framework's message router. SendRequestToOwner puts the
 * request's XML into a new request message, with the tool ID as source and the given destination,
 * passes it to the router and returns the ID the router gives back. IsInitialized gates every
 * send, and disposal clears the framework, so later sends throw.
 */
using System;


namespace Telvovel.XBF.Communication
{
	public class XBMessageSender : XBObject
	{
		private XBF110.Framework _framework;
		private string _toolID;

		public XBMessageSender(XBF110.Framework framework, string toolID)
		{
			if (framework == null)
			{
				throw new ArgumentNullException("framework", "No Framework object was supplied.");
			}

			_framework = framework;
			// The tool ID is not checked and becomes the Source of every message sent.
			_toolID = toolID;
		}

		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				try
				{
					// Once this is cleared, IsInitialized is false and SendRequestToOwner throws
					// InvalidOperationException.
					_framework = null;
				}
				finally
				{
					// Placed in finally so base disposal runs even if the step above throws.
					base.Dispose(disposing);
				}
			}
		}

		public override bool IsInitialized
		{
			get
			{
				try
				{
					// Any exception raised while reading the router is reported as not initialized
					// rather than passed on.
					return (base.IsInitialized && _framework != null && _framework.MessageRouter != null);
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public string ToolID
		{
			get
			{
				return _toolID;
			}
		}

		public string SendRequestToOwner(XBF110.Request request, string ownerPDSG)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("XBMessageSender is not initialized.");
			}

			if (request == null)
			{
				throw new ArgumentNullException("request");
			}


			XBF110.Message xbMessage = new XBF110.Message();

			xbMessage.Source = _toolID;
			// The destination is used as given, without any check.
			xbMessage.Destination = ownerPDSG;
			xbMessage.MsgType = XBF110.MessageTypeConstants.cbRequestMsg;

			xbMessage.let_Body(request.CreateXML());
			string messageID = "";
			try
			{
				// The router takes the message by reference; failures
				// are shown to the user and an empty ID is returned instead of throwing.
				messageID = _framework.MessageRouter.SendMessage(ref xbMessage);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "Error");

			}

			return messageID;
		}

		public string SendRequestToMIRENO(XBF110.Request request)
		{
			// Same checks and error handling as SendRequestToOwner, with the fixed destination
			// "MIRENO11".
			return SendRequestToOwner(request, "MIRENO11");
        }
	}
}
