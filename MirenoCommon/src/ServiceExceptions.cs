using System;
using System.Net;

namespace Mireno.Common
{
    /// <summary>
    /// Hybris service exception
    /// </summary>
    [Serializable]
    public class HybrisException : Exception, IServiceExceptions
    {
        /// <summary>
        /// Default reason phrase, used until a caller sets ReasonPhrase.
        /// </summary>
        private string reasonPhrase = "HybrisServiceException";
        /// <summary>
        /// Error code
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// Error description
        /// </summary>
        public string ErrorDescription { get; set; }
        /// <summary>
        /// HttpStatus
        /// </summary>
        public HttpStatusCode HttpStatus { get; set; }
        /// <summary>
        /// Error type
        /// </summary>
        public string ErrorType { get; set; }
        /// <summary>
        /// Service reason phrase
        /// </summary>
        public string ReasonPhrase
        {
            // ReasonPhrase is a plain settable value; nothing else in the class reads or changes
            // it.
            get
            {
                return this.reasonPhrase;
            }
            set
            {
                this.reasonPhrase = value;
            }
        }
    }

    /// <summary>
    /// Ecat service exception
    /// </summary>
    [Serializable]
    public class EcatServiceException : Exception, IServiceExceptions
    {
        /// <summary>
        /// Default reason phrase for the Ecat service, used until a caller sets ReasonPhrase.
        /// </summary>
        private string reasonPhrase = "EcatServiceException";
        /// <summary>
        /// Error code
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// Error description
        /// </summary>
        public string ErrorDescription { get; set; }
        /// <summary>
        /// HttpStatus
        /// </summary>
        public HttpStatusCode HttpStatus { get; set; }
        /// <summary>
        /// Error type
        /// </summary>
        public string ErrorType { get; set; }
        /// <summary>
        /// Service reason phrase
        /// </summary>
        public string ReasonPhrase
        {
            // Same shape as the Hybris exception, so both can be handled through
            // IServiceExceptions.
            get
            {
                return this.reasonPhrase;
            }
            set
            {
                this.reasonPhrase = value;
            }
        }
    }
}
