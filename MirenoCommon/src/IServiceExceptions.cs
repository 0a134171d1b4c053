using System.Net;

namespace Mireno.Common
{
    /// <summary>
    /// What the service exceptions share, so a caller can report either one the same way.
    /// </summary>
    public interface IServiceExceptions
    {
        int ErrorCode { get; set; }
        string ErrorDescription { get; set; }
        HttpStatusCode HttpStatus { get; set; }
        string ErrorType { get; set; }
        string ReasonPhrase { get; set; }
    }
}
