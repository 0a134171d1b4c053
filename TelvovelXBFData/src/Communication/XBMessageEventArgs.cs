/*
 * Carries one messaging item to event handlers: a custom text, an event, a request or a response,
 * chosen by which constructor is called. Each constructor stores its argument and records the
 * matching message type, and the getters hand the stored values back unchanged.
 */
using System;

namespace Telvovel.XBF.Communication
{
    public class XBMessageEventArgs : EventArgs
    {
        private XBF110.Event _xbEvent;
        private XBF110.Request _xbRequest;
        private XBF110.Response _xbResponse;
        /// <summary>
        /// Starts as an empty string, so XBCustomMsg returns "" rather than null when the object
        /// was built from an event, request or response.
        /// </summary>
        private string _xbCustomMsg = "";
        /// <summary>
        /// This default is overwritten by every constructor.
        /// </summary>
        private XBF110.MessageTypeConstants _messagetype = XBF110.MessageTypeConstants.cbCustomMsg;

        public XBMessageEventArgs(string xbCustomMsg)
        {
            this._xbCustomMsg = xbCustomMsg;
            _messagetype = XBF110.MessageTypeConstants.cbCustomMsg;
        }

        public XBMessageEventArgs(XBF110.Event xbEvent)
        {
            this._xbEvent = xbEvent;
            _messagetype = XBF110.MessageTypeConstants.cbEventMsg;
        }

        public XBMessageEventArgs(XBF110.Request xbRequest)
        {
            this._xbRequest = xbRequest;
            _messagetype = XBF110.MessageTypeConstants.cbRequestMsg;
        }

        public XBMessageEventArgs(XBF110.Response xbResponse)
        {
            this._xbResponse = xbResponse;
            _messagetype = XBF110.MessageTypeConstants.cbResponseMsg;
        }


        public string XBCustomMsg
        {
            get { return _xbCustomMsg; }
        }

        /// <summary>
        /// This and the other message getters return null unless the matching constructor was used.
        /// </summary>
        public XBF110.Event XBEvent
        {
            get { return _xbEvent; }
        }

        public XBF110.Request XBRequest
        {
            get { return _xbRequest; }
        }

        public XBF110.Response XBResponse
        {
            get { return _xbResponse; }
        }

    }

}
