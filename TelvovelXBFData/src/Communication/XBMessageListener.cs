/*
 * Registers itself with the framework's message router when built and unregisters by tool ID when
 * disposed. ReceiveMessage sorts each incoming message by type, wraps its body as an event,
 * request or response, and raises the matching event; other types go to ReceivedCustomMsg with the
 * raw body. The subscription methods build an update-data request with subscriber, target and, if
 * given, event name, and send it to the owner ID through the sender.
 */
using System;

namespace Telvovel.XBF.Communication
{
	/// <summary>
	/// Receives the framework messages addressed to a tool ID and raises one event per message
	/// type; event subscriptions are requested from their owner through the message sender.
	/// </summary>
	public class XBMessageListener : XBObject, XBF110._IMessageListener
	{
		private XBF110.Framework _framework;
		private string _toolID;
		private XBMessageSender _sender;

		public XBMessageListener(XBF110.Framework framework, string toolID, XBMessageSender sender)
		{
			if (framework == null)
			{
				throw new ArgumentNullException("framework", "No Framework object was supplied.");
			}

			if (sender == null)
			{
				throw new ArgumentNullException("sender");
			}

			_framework = framework;
			_toolID = toolID;
			_sender = sender;
			// Registration comes last, so every field is set before the router holds this
			// listener.
			_framework.MessageRouter.RegisterListener(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				try
				{
					// Unregistering goes through the framework object, so it happens only on
					// explicit disposal; otherwise only the references are dropped.
					if (disposing && _framework != null)
					{
						_framework.MessageRouter.UnregisterListener(_toolID);
					}
					_framework = null;
					_sender = null;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		public override bool IsInitialized
		{
			// Initialized only while the framework reference is held and the sender reports itself
			// initialized.
			get { return base.IsInitialized && _framework != null && _sender.IsInitialized; }
		}

		/// <summary>
		/// Returns the tool ID, the same value Dispose passes to UnregisterListener.
		/// </summary>
		public string id
		{
			get { return _toolID; }
		}

		public event EventHandler<XBMessageEventArgs> ReceivedCustomMsg;
		public event EventHandler<XBMessageEventArgs> ReceivedEvent;
		public event EventHandler<XBMessageEventArgs> ReceivedRequest;
		public event EventHandler<XBMessageEventArgs> ReceivedResponse;

		public string ReceiveMessage(ref XBF110.Message msg)
		{
			EventHandler<XBMessageEventArgs> handler;
			XBMessageEventArgs e;

			switch (msg.MsgType)
			{
				case XBF110.MessageTypeConstants.cbEventMsg:
					// Event and response bodies are copied into new objects, while a request is
					// parsed from its XML body.
					handler = ReceivedEvent;
					e = new XBMessageEventArgs(new XBF110.Event { Body = msg.Body });
					break;
				case XBF110.MessageTypeConstants.cbRequestMsg:
					handler = ReceivedRequest;
					e = new XBMessageEventArgs(XBF110.Request.FromXML(msg.Body));
					break;
				case XBF110.MessageTypeConstants.cbResponseMsg:
					handler = ReceivedResponse;
					e = new XBMessageEventArgs(new XBF110.Response { Body = msg.Body });
					break;
				default:
					handler = ReceivedCustomMsg;
					e = new XBMessageEventArgs(msg.Body);
					break;
			}

			// The handler was copied into a local in the switch; with no subscriber the message is
			// dropped.
			if (handler != null)
			{
				handler(this, e);
			}

			// The reply text is always empty.
			return "";
		}

		public void SubscribeToEvent(string subscriberID, string targetID, string eventName, bool notifyPre, string ownerID)
		{
			XBF110.Request request = buildSubscriptionRequest("SubscribeToEvent", subscriberID, targetID, eventName);
			// The boolean goes as text: -1 for true, 0 for false.
			request.Parameters.Add(XBF110.VariableTypeConstants.cbBooleanType, "notifyPre", notifyPre ? "-1" : "0");
			_sender.SendRequestToOwner(request, ownerID);
		}

		public void UnsubscribeToEvent(string subscriberID, string targetID, string eventName, string ownerID)
		{
			_sender.SendRequestToOwner(buildSubscriptionRequest("UnsubscribeToEvent", subscriberID, targetID, eventName), ownerID);
		}

		public void UnsubscribeToAllEvents(string subscriberID, string targetID, string ownerID)
		{
			// No event name, so the request carries only subscriber and target.
			_sender.SendRequestToOwner(buildSubscriptionRequest("UnsubscribeToAllEvents", subscriberID, targetID, null), ownerID);
		}

		private static XBF110.Request buildSubscriptionRequest(string requestName, string subscriberID, string targetID, string eventName)
		{
			XBF110.Request request = new XBF110.Request();
			request.RequestName = requestName;
			// Every subscription request is of update-data type with a string return; eventName is
			// added only when not null.
			request.RequestType = XBF110.RequestTypeConstants.cbUpdateData;
			request.ReturnType = XBF110.VariableTypeConstants.cbStringType;
			request.Parameters.Add(XBF110.VariableTypeConstants.cbStringType, "subscriberID", subscriberID);
			request.Parameters.Add(XBF110.VariableTypeConstants.cbStringType, "targetID", targetID);
			if (eventName != null)
			{
				request.Parameters.Add(XBF110.VariableTypeConstants.cbStringType, "eventName", eventName);
			}
			return request;
		}
	}
}
