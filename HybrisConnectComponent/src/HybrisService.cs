/*
 * Calls a partner portal's CRM web services on behalf of the caller. The constructor reads the
 * service URL, client id and client secret from application settings and stores them, with the
 * user name and pass phrase, in static fields. It then fetches an OAuth client-credentials token
 * into the shared Token.HybrisToken. The public Get, Search and Submit methods build a relative
 * path that carries that token as the access_token query value, then pass it to ServiceCall (GET)
 * or ServicePost (POST with an XML body); both deserialize a success body into the requested type
 * and turn failures into HybrisException with a code, description and type. On a 401 whose error
 * type is InvalidTokenError, and while TokenRestCount is still zero, they call resetToken, put the
 * new token into the path and repeat the request once; a retry that succeeds sets the counter back
 * to zero. Because the settings, credentials and counter are static, all instances share them and
 * each constructor call overwrites them.
 */
using HybrisConnect.Model;
using Mireno.Common;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serialization.Json;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Web;


namespace HybrisConnect.Component
{
    /// <summary>
    /// The class declares no instance fields: its instance methods read and write the static fields
    /// below, so a new instance changes the settings and credentials seen by every existing
    /// instance.
    /// </summary>
    public class HybrisService
    {
        /// <summary>
        /// Root URL read from the HybrisServiceUrl setting; the token URL is built from it by plain
        /// concatenation and it is the HttpClient BaseAddress for data calls, so it needs a
        /// trailing slash for paths such as crmwebservices/... to land under it.
        /// </summary>
        static string BaseAddress;
        /// <summary>
        /// Client id and secret are sent only in the form body of the token request, not on data
        /// calls.
        /// </summary>
        static string Client_Id;
        static string Client_Secret;
        /// <summary>
        /// User name and pass phrase are sent as the ECATUSER and PASSPHRASE headers on each data
        /// request, but not on the token request.
        /// </summary>
        static string SM_USER;
        static string PASS_PHRASE;
        /// <summary>
        /// Counts successful renewals in resetToken; the retry branches in ServiceCall and
        /// ServicePost run only while it is zero, and a retry that succeeds with the renewed token
        /// sets it back to zero, so a token that expires later is renewed again, while a renewed
        /// token that is refused as well is reported as an error instead of retried.
        /// </summary>
        static int TokenRestCount = 0;
        /// <summary>
        /// Fixed text put in front of the service's own messages in every 403 error description
        /// built by ServiceCall and ServicePost.
        /// </summary>
        static string HybrisAuthError = "Authentication with HVAC Partners failed. \r\n" +
                                        "Please visit HVAC Partners to ensure password has not expired.\r\n" +
                                        "If changes were made, enter current user name and Pass Phrase below and then click Save.";
             
        /// <summary>
        /// Sales Logix Client Plug-in Constructor 
        /// </summary>
        /// <param name="sm_user">HVACRP Service Account User Name</param>
        /// <param name="pass_phase">HVACRPService Account Password</param>
        public HybrisService(string sm_user, string pass_phase)
        {
            // These are stored before the settings are checked, so they are replaced even if a
            // setting check below throws.
            SM_USER = sm_user;
            PASS_PHRASE = pass_phase;

            // Settings are checked in the order URL, client id, client secret, and the first one
            // that is null or empty throws; fields for settings after it keep whatever value an
            // earlier instance stored.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["HybrisServiceUrl"]))
            {
                BaseAddress = ConfigurationManager.AppSettings["HybrisServiceUrl"];
            }
            else
            {
                // A missing URL is reported as 400 Bad Request, while a missing id or secret below
                // is reported as 401 Unauthorized.
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "Service Path Not Configured.", HttpStatus = HttpStatusCode.BadRequest, ErrorType = "Service Path Missing." };
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["HybrisClientId"]))
            {
                Client_Id = ConfigurationManager.AppSettings["HybrisClientId"];
            }
            else
            {
                throw new HybrisException { ErrorCode = 401, ErrorDescription = "Service Credentials Not Configured.", HttpStatus = HttpStatusCode.Unauthorized, ErrorType = "Service Credentials Missing." };
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["HybrisClientSecret"]))
            {
                Client_Secret = ConfigurationManager.AppSettings["HybrisClientSecret"];
            }
            else
            {
                throw new HybrisException { ErrorCode = 401, ErrorDescription = "Service Credentials Not Configured.", HttpStatus = HttpStatusCode.Unauthorized, ErrorType = "Service Credentials Missing." };
            }
                       
            // These ServicePointManager values apply process-wide, not just to this class, and
            // force TLS 1.2 for both the RestSharp token request and the HttpClient data requests.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
          
                // getToken makes no request when a token is already held, so a second instance
                // reuses the first one's token; a HybrisException from it propagates out of the
                // constructor.
                getToken();
           
            
        }
        /// <summary>
        /// This method is to make the Security Token Request to Hybris
        /// </summary>
        public void getToken()
        {
            // The token endpoint sits under the same root URL as the data services.
            string tokenUrl = BaseAddress + "authorizationserver/oauth/token";

            // The whole request is skipped when a token already exists; replacing an existing
            // token is done by resetToken instead.
            if (string.IsNullOrEmpty(Token.HybrisToken))
            {
               
                // The callback accepts a server certificate only when the SSL policy reports no
                // errors; because it is process-wide, this class assigns it again before each
                // request.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };


                JsonDeserializer deserial = new JsonDeserializer();
                var tokenclient = new RestClient(tokenUrl);
                var tokenrequest = new RestRequest(Method.POST);
                tokenrequest.AddHeader("cache-control", "no-cache");
                tokenrequest.AddHeader("content-type", "application/x-www-form-urlencoded");

                // The grant type, id and secret are concatenated into one form-encoded body
                // string, so the configured values are sent exactly as stored.
                tokenrequest.AddParameter("application/x-www-form-urlencoded","grant_type=client_credentials&client_id="+Client_Id+"&client_secret="+Client_Secret,  ParameterType.RequestBody);

                try
                {
                    LogHelper.WriteDebugLog("Method Name : getToken() , Service URL :" + tokenUrl);
                    // Index 2 is the body parameter because the two AddHeader calls add parameters
                    // first; adding another parameter before the body would change which one is
                    // logged. The secret is masked before the text is written.
                    LogHelper.WriteDebugLog("Token Request Paramaters:" + tokenrequest.Parameters[2].ToString().Replace(Client_Secret, "********"));
                    IRestResponse tokenresponse = tokenclient.Execute(tokenrequest);
                    // Curly braces are removed from the response text before logging, and the same
                    // stripping is used on every logged response body in this class.
                    LogHelper.WriteDebugLog("Response Status:" + tokenresponse.ResponseStatus.ToString() + ",Service Response :" + tokenresponse.Content.ToString().Replace("{", "").Replace("}", ""));
                    // Only 200 OK counts as success here; the access_token field of the
                    // deserialized body becomes the shared token used by every later call.
                    if (tokenresponse.StatusCode == HttpStatusCode.OK)
                    {
                        Token.HybrisToken = deserial.Deserialize<Rootobject>(tokenresponse).access_token;
                       
                    }
                    else if (tokenresponse.StatusCode == HttpStatusCode.InternalServerError || tokenresponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        // 500 and 503 both become error code 500 with a generic connection
                        // message; the response content goes only to the log.
                        LogHelper.WriteDebugLog("Service Status:" + tokenresponse.StatusCode + "  ,Reason Phrase:" + tokenresponse.ErrorMessage + " ,Content:" + tokenresponse.Content.ToString().Replace("{", "").Replace("}", "") + ",Token  Url:" + tokenUrl);
                        throw new HybrisException { ErrorCode = 500, ErrorDescription = "Error Connecting To QuotePro.", HttpStatus = HttpStatusCode.InternalServerError, ErrorType = "" };
                    }
                    else
                    {
                        // For any other status, including a transport failure where RestSharp
                        // reports status 0, the inner exception text is preferred over
                        // ErrorMessage for the log entry.
                        string exceptionMessage = string.Empty;
                        if (tokenresponse.ErrorException != null && tokenresponse.ErrorException.InnerException != null)
                            exceptionMessage = "Method Name : getToken(), " + Convert.ToString(tokenresponse.ErrorException.InnerException);
                        else
                            exceptionMessage = "Method Name : getToken(), " + Convert.ToString(tokenresponse.ErrorMessage);

                        LogHelper.WriteDebugLog("Service Status:" + tokenresponse.StatusCode + " ,Error Message" + Convert.ToString(tokenresponse.ErrorMessage) + " ,Content:" + exceptionMessage + ",Token  Url:" + tokenUrl);
                        // RestSharp's ErrorMessage is appended to the description and used as the
                        // type; Convert.ToString turns a null message into an empty string.
                        throw new HybrisException { ErrorCode = 401, ErrorDescription = "Error Generating Valid Token For QuotePro Service Call." + Convert.ToString(tokenresponse.ErrorMessage), HttpStatus = HttpStatusCode.Unauthorized, ErrorType = Convert.ToString(tokenresponse.ErrorMessage) };
                    }
                }
                catch (HybrisException httpException)
                {
                    // HybrisException is caught first so the errors thrown above are logged and
                    // passed on as they are, not rewrapped as 400 by the general handler below.
                    LogHelper.WriteDebugLog("Method Name : getToken()  , " + httpException.InnerException + "Token  Url:" + tokenUrl);
                    throw httpException;
                }
                catch (SerializationException dEx)
                {
                    // SerializationException is caught before the general handler so it gets its
                    // own description with the exception message.
                    LogHelper.WriteDebugLog("Method Name : getToken()  , " + dEx.Message + "Exception detail " + dEx.InnerException);
                    throw new HybrisException { ErrorCode = 400, ErrorDescription = "SerializationException\r\n Detail:" + dEx.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
                }
                catch (Exception Ex)
                {
                    // Any other exception becomes a 400 whose description includes the exception
                    // message.
                    LogHelper.WriteDebugLog("Method Name : getToken()  , " + Ex.InnerException + "Token  Url:" + tokenUrl);
                    throw new HybrisException { ErrorCode = 400, ErrorDescription = "Error Connecting To QuotePro. " + Ex.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
                }
            }
        }

        /// <summary>
        /// This method is to make the Security Token Request to Hybris
        /// </summary>
        public void resetToken()
        {
            // Unlike getToken, a token is requested even when one is already held, and the shared
            // token is overwritten; in this class only the retry branches of ServiceCall and
            // ServicePost call it.
            string tokenUrl = BaseAddress + "authorizationserver/oauth/token";
            System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

            JsonDeserializer deserial = new JsonDeserializer();
            var tokenclient = new RestClient(tokenUrl);
            var tokenrequest = new RestRequest(Method.POST);
            tokenrequest.AddHeader("cache-control", "no-cache");
            tokenrequest.AddHeader("content-type", "application/x-www-form-urlencoded");
            tokenrequest.AddParameter("application/x-www-form-urlencoded", "grant_type=client_credentials&client_id=" + Client_Id + "&client_secret=" + Client_Secret, ParameterType.RequestBody);

            try
            {
                LogHelper.WriteDebugLog("Method Name : ResetToken() , Service URL :" + tokenUrl);
                // The same index rule as in getToken applies: index 2 is the body, with the secret
                // masked.
                LogHelper.WriteDebugLog("Token Request Paramaters:" + tokenrequest.Parameters[2].ToString().Replace(Client_Secret, "********"));
                IRestResponse tokenresponse = tokenclient.Execute(tokenrequest);
                LogHelper.WriteDebugLog("Response Status:" + tokenresponse.ResponseStatus.ToString() + ",Service Response:" + tokenresponse.Content.ToString().Replace("{", "").Replace("}", ""));
                if (tokenresponse.StatusCode == HttpStatusCode.OK)
                {
                    // Replacing the shared token here is what the caller relies on when it swaps
                    // the old token for the new one in its request path.
                    Token.HybrisToken = deserial.Deserialize<Rootobject>(tokenresponse).access_token;
                    // Counting the success is what stops further renewals until a retry succeeds,
                    // since the retry branches require TokenRestCount to be zero.
                    TokenRestCount++;
                   
                }
                else if (tokenresponse.StatusCode == HttpStatusCode.InternalServerError || tokenresponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    LogHelper.WriteDebugLog("Service Status:" + tokenresponse.StatusCode + "  ,Reason Phrase:" + tokenresponse.ErrorMessage + " ,Content:" + tokenresponse.Content.ToString().Replace("{", "").Replace("}", "") + ",Token  Url:" + tokenUrl);
                    // Error mapping matches getToken: 500 and 503 become code 500, and any other
                    // status becomes 401.
                    throw new HybrisException { ErrorCode = 500, ErrorDescription = "Error Connecting To QuotePro.", HttpStatus = HttpStatusCode.InternalServerError, ErrorType = "" };
                }                
                else
                {
                    string exceptionMessage = string.Empty;
                    // As in getToken, inner exception text is preferred over ErrorMessage for the
                    // log entry.
                    if (tokenresponse.ErrorException != null && tokenresponse.ErrorException.InnerException!=null)
                        exceptionMessage = "Method Name : resetToken(), " + tokenresponse.ErrorException.InnerException.ToString();
                    else
                        exceptionMessage = "Method Name : resetToken(), " + Convert.ToString(tokenresponse.ErrorMessage);


                    LogHelper.WriteDebugLog("Service Status:" + tokenresponse.StatusCode + "  Error Message" + tokenresponse.ErrorMessage + "  Content:" + exceptionMessage + "Token  Url:" + tokenUrl);
                    // The description says regenerating rather than generating, which tells a
                    // renewal failure apart from a first-token failure.
                    throw new HybrisException { ErrorCode = 401, ErrorDescription = "Error Regenerating Valid Token For QuotePro Service Call." + tokenresponse.ErrorMessage, HttpStatus = HttpStatusCode.Unauthorized, ErrorType = tokenresponse.ErrorMessage };
                }
            }
            catch (HybrisException httpException)
            {
                // The catch order and mapping match getToken, so a renewal failure inside a retry
                // reaches the caller as one of these HybrisException values.
                LogHelper.WriteDebugLog("Method Name : resetToken()  , " + httpException.InnerException + "Token  Url:" + tokenUrl);
                throw httpException;
            }
            catch (SerializationException dEx)
            {
                LogHelper.WriteDebugLog("Method Name : resetToken()  , " + dEx.Message + "Exception detail " + dEx.InnerException);
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "SerializationException\r\n Detail:" + dEx.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
            }
            catch (Exception Ex)
            {
                LogHelper.WriteDebugLog("Method Name : resetToken()  , " + Ex.InnerException + "Token  Url:" + tokenUrl);
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "Error Connecting To QuotePro. " + Ex.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
            }
            
        }


        /// <summary>
        /// GETs servicePath relative to BaseAddress and deserializes the body into T with
        /// Utility.Deserialize; T is inferred from EntityObj, which callers pass as a typed null.
        /// Any failure leaves as HybrisException.
        /// </summary>
        internal async Task<T> ServiceCall<T>(T EntityObj, string servicePath)
        {
            
            try
            {              
                // The callback is assigned again before each data request, because other code in
                // the process can change this process-wide setting.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                // A new HttpClient is created per call and disposed at the end; the headers set on
                // it also apply to the retry request below.
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    // The user name and pass phrase travel as custom headers, while the token
                    // travels in the query string of servicePath.
                    client.DefaultRequestHeaders.Add("ECATUSER", SM_USER);
                    client.DefaultRequestHeaders.Add("PASSPHRASE", PASS_PHRASE);

                    LogHelper.WriteDebugLog("Service URL :" + BaseAddress + servicePath);
                    
                    // GetResult waits synchronously for the response and throws the request's own
                    // exception, so a timeout reaches the TaskCanceledException catch below; the
                    // body is then read with await.
                    HttpResponseMessage response = client.GetAsync(servicePath).GetAwaiter().GetResult();
                    var responseString = await response.Content.ReadAsStringAsync();                   
                    LogHelper.WriteDebugLog("Response Status:" + response.StatusCode + ",Service Response:" + responseString.ToString().Replace("{", "").Replace("}", ""));
                    
                    // Any 2xx status counts as success, unlike the token requests, which accept
                    // only 200.
                    if (response.IsSuccessStatusCode)
                    {                       
                        return Utility.Deserialize<T>(responseString);
                    }
                    else
                    {

                        // A 401 body is read as an errorList, and its errors.type decides whether
                        // renewing the token is tried.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                           
                            errorList error = Utility.Deserialize<errorList>(responseString);
                            // Renewal runs only while TokenRestCount is 0: after a successful
                            // resetToken it is 1 until a retry succeeds, so until then 401s go to
                            // the 503 branch below.
                            if (TokenRestCount == 0 && error.errors.type == "InvalidTokenError")
                            {
                                var oldToken = Token.HybrisToken;
                                resetToken();
                                // Plain string Replace swaps the token, so this relies on the old
                                // token text appearing in servicePath, as every caller here puts
                                // it in the query; for example access_token=abc becomes
                                // access_token=xyz once the new token is xyz.
                                servicePath = servicePath.Replace(oldToken, Token.HybrisToken);
                                
                                LogHelper.WriteDebugLog("Service URL :" + BaseAddress + servicePath);
                                // The retry reuses the same client and headers, and only one retry
                                // is made.
                                response = client.GetAsync(servicePath).GetAwaiter().GetResult();
                                responseString = await response.Content.ReadAsStringAsync();
                                LogHelper.WriteDebugLog("Response Status:" + response.StatusCode + ",Service Response:" + responseString.ToString().Replace("{", "").Replace("}", ""));
                               
                                if (response.IsSuccessStatusCode)
                                {
                                    // On a 2xx retry, the new response body is read and
                                    // deserialized into T, and a later expiry may renew again.
                                    TokenRestCount = 0;
                                    return Utility.Deserialize<T>(responseString);
                                }
                                else
                                {
                                    string xmlResponseString = responseString;
                                    errorList errorlist = Utility.Deserialize<errorList>(xmlResponseString);
                                    LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + ",Reason Phrase:" + response.ReasonPhrase + ",Content:" + xmlResponseString.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                                    // A failed retry ends as 401 with the errorList message and
                                    // type.
                                    throw new HybrisException { ErrorCode = 401, ErrorDescription = "Error Generating Valid Token For QuotePro Service Call , Detail:" + errorlist.errors.message, HttpStatus = HttpStatusCode.Unauthorized, ErrorType = errorlist.errors.type };

                                }
                            }
                            // A 401 that is not retried, because the type is not InvalidTokenError
                            // or a renewal has already been used, is reported as 503 Service
                            // Unavailable with the service's message and type.
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + ",Reason Phrase:" + response.ReasonPhrase + "  ,Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                            throw new HybrisException { ErrorCode = 503, ErrorDescription = "Error Generating Valid Token For QuotePro Service Call , Detail:" + error.errors.message, HttpStatus = HttpStatusCode.ServiceUnavailable, ErrorType = error.errors.type };

                        }
                        else if (response.StatusCode == HttpStatusCode.Forbidden)
                        {
                            // The 403 body is read as JSON with Newtonsoft rather than through
                            // Utility.Deserialize, and each error message becomes one line after
                            // the fixed HybrisAuthError text.
                            ForbiddenError error = JsonConvert.DeserializeObject<ForbiddenError>(responseString);
                            StringBuilder errMessage = new StringBuilder();
                            foreach (Error err in error.errors)
                            {
                                errMessage.AppendLine(err.message);
                            }
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + ",Reason Phrase:" + response.ReasonPhrase + ",Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                            throw new HybrisException { ErrorCode = 403, ErrorDescription = HybrisAuthError +"\r\n"+ errMessage.ToString(), HttpStatus = HttpStatusCode.Forbidden, ErrorType = "Authentication Error." };

                        }
                        else if (response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.ServiceUnavailable)
                        {
                            // 500 and 503 become code 500, with the reason phrase in front of a
                            // generic connection message.
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  ,Reason Phrase:" + response.ReasonPhrase + " ,Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);                            
                            throw new HybrisException { ErrorCode = 500, ErrorDescription = response.ReasonPhrase + "Detail:Error Connecting To QuotePro.", HttpStatus = HttpStatusCode.InternalServerError, ErrorType = "" };
                        }
                        else
                        {
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  ,Reason Phrase:" + response.ReasonPhrase + " ,Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                            // Any other error status becomes 400, with the reason phrase followed
                            // by the raw body with its braces removed.
                            throw new HybrisException { ErrorCode = 400, ErrorDescription =response.ReasonPhrase + "Detail:" + responseString.ToString().Replace("{", "").Replace("}", ""), HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
                        }
                    }
                }


            }
            catch (HybrisException httpException)
            {
                // Errors already mapped above are logged and passed on unchanged; C# requires
                // these specific catches to come before the general Exception one.
                LogHelper.WriteDebugLog(httpException.ErrorType + "-" + httpException.ErrorDescription + "-" + httpException.Message + "-" + httpException.InnerException);
                throw httpException;
            }
            catch (TaskCanceledException toe)
            {
                LogHelper.WriteDebugLog( toe.Message + "-" + toe.InnerException );
                // A cancelled request becomes 408 Request Timeout, with servicePath added to the
                // description.
                throw new HybrisException { ErrorCode = 408, ErrorDescription = toe.Message + "Detail:" + servicePath, HttpStatus = HttpStatusCode.RequestTimeout, ErrorType = "" };
            }
            catch (SerializationException dEx)
            {
                LogHelper.WriteDebugLog("Service Path :" + servicePath + ",Error :" + dEx.Message + ",Exception detail " + dEx.InnerException);
                // A SerializationException becomes 400, with servicePath in the log entry and the
                // exception message in the description.
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "SerializationException\r\n Detail:" + dEx.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
            }
            catch (Exception Ex)
            {
                LogHelper.WriteDebugLog(Ex.Message + "-" + Ex.InnerException);
                // Any other exception becomes 400, with its message in the description.
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "Error Connecting To QuotePro. " + Ex.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
            }
        }

        /// <summary>
        /// Same flow as ServiceCall, but POSTs postBody as UTF-8 application/xml; the timeout of
        /// Timeout.Infinite milliseconds is HttpClient's infinite timeout, so the client itself
        /// never cancels the request.
        /// </summary>
        internal async Task<T> ServicePost<T>(T EntityObj, string servicePath, string postBody)
        {

            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(System.Threading.Timeout.Infinite) })
                {
                    string xmlResponseString = string.Empty;
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                    client.BaseAddress = new Uri(BaseAddress);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    client.DefaultRequestHeaders.Add("ECATUSER", SM_USER);
                    client.DefaultRequestHeaders.Add("PASSPHRASE", PASS_PHRASE);
                   

                    try
                    {
                        LogHelper.WriteDebugLog("Service URL :" + BaseAddress + servicePath);
                        LogHelper.WriteDebugLog("POST Body (content) :" + postBody);
                        // The content is built per send; the retry below builds a fresh
                        // StringContent from the same postBody, because the .NET Framework
                        // HttpClient disposes request content after sending it.
                        HttpContent content = new StringContent(postBody, Encoding.UTF8, "application/xml");
                        HttpResponseMessage response = client.PostAsync(servicePath, content).Result;
                        // The body is read before the status is checked, so both the success and
                        // the error branches can parse it.
                        xmlResponseString = await response.Content.ReadAsStringAsync();
                        LogHelper.WriteDebugLog("Response Status :" + response.StatusCode + "POST Response (content) :" + xmlResponseString.ToString().Replace("{", "").Replace("}", ""));
                       

                        if (response.IsSuccessStatusCode)
                        {
                            return Utility.Deserialize<T>(xmlResponseString);
                        }
                        else
                        { 

                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                errorList error = Utility.Deserialize<errorList>(xmlResponseString);
                                // The same rule as in ServiceCall applies: no renewal after
                                // one whose retry failed, and only for InvalidTokenError.
                                if (TokenRestCount == 0 && error.errors.type == "InvalidTokenError")
                                {
                                    var oldToken = Token.HybrisToken;
                                    resetToken();
                                    // The new token replaces the old one in the submit path's
                                    // access_token query value before the POST is repeated.
                                    servicePath = servicePath.Replace(oldToken, Token.HybrisToken);
                                    response = client.PostAsync(servicePath, new StringContent(postBody, Encoding.UTF8, "application/xml")).Result;
                                    xmlResponseString = await response.Content.ReadAsStringAsync();
                                    if (response.IsSuccessStatusCode)
                                    {
                                        // On a 2xx retry, the second response body is deserialized
                                        // into T, and a later expiry may renew again.
                                        TokenRestCount = 0;
                                        return Utility.Deserialize<T>(xmlResponseString);
                                    }
                                    else
                                    {
                                        errorList errorlist = Utility.Deserialize<errorList>(xmlResponseString);
                                        LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  Reason Phrase:" + response.ReasonPhrase + "  Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                                        // A failed retry becomes 401 with the message and type
                                        // parsed from the retry's response.
                                        throw new HybrisException { ErrorCode = 401, ErrorDescription = "Error Generating Valid Token For QuotePro Service Call , Detail:" + errorlist.errors.message, HttpStatus = HttpStatusCode.Unauthorized, ErrorType = errorlist.errors.type };

                                    }
                                }
                                LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  Reason Phrase:" + response.ReasonPhrase + "  Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                                // A 401 that is not retried becomes 503 with the service's message
                                // and type, as in ServiceCall.
                                throw new HybrisException { ErrorCode = 503, ErrorDescription = "Error Generating Valid Token For QuotePro Service Call , Detail:" + error.errors.message, HttpStatus = HttpStatusCode.ServiceUnavailable, ErrorType = error.errors.type };

                            }
                            else if (response.StatusCode == HttpStatusCode.Forbidden)
                            {
                                ForbiddenError error = JsonConvert.DeserializeObject<ForbiddenError>(xmlResponseString);
                                StringBuilder errMessage = new StringBuilder();
                                foreach (Error err in error.errors)
                                {
                                    errMessage.AppendLine(err.message);
                                }
                                LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  Reason Phrase:" + response.ReasonPhrase + "  Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                                // Unlike ServiceCall, the collected 403 messages are put in
                                // parentheses after the fixed text.
                                throw new HybrisException { ErrorCode = 403, ErrorDescription = HybrisAuthError+"\r\n ( " + errMessage.ToString() + ")", HttpStatus = HttpStatusCode.Forbidden, ErrorType = "Authentication Error." };

                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.ServiceUnavailable)
                            {
                                LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  ,Reason Phrase:" + response.ReasonPhrase + " ,Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                                throw new HybrisException { ErrorCode = 500, ErrorDescription = response.ReasonPhrase + "Detail:Error Connecting To QuotePro.", HttpStatus = HttpStatusCode.InternalServerError, ErrorType = "" };
                            }
                            else
                            {
                                // Unlike ServiceCall, other error statuses are parsed as an
                                // errorList, and the service's message and type go into the 400
                                // exception.
                                errorList error = Utility.Deserialize<errorList>(xmlResponseString);
                                LogHelper.WriteDebugLog("Service Status:" + response.StatusCode + "  Reason Phrase:" + response.ReasonPhrase + "  Content:" + response.Content.ToString().Replace("{", "").Replace("}", "") + "  Url:" + response.RequestMessage.RequestUri.AbsoluteUri);
                                throw new HybrisException { ErrorCode = 400, ErrorDescription = response.ReasonPhrase + "Detail:" + error.errors.message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = error.errors.type};
                            }
                        }
                    }
                    catch (TaskCanceledException toe)
                    {
                        // This catch sits inside the using block; the 408 HybrisException it
                        // throws then passes through the outer HybrisException handler, which logs
                        // it again.
                        LogHelper.WriteDebugLog(toe.Message + "-" + toe.InnerException);
                        throw new HybrisException { ErrorCode = 408, ErrorDescription = toe.Message + "Detail:" + servicePath, HttpStatus = HttpStatusCode.RequestTimeout, ErrorType = "" };
                    }
                }
            }
            catch (HybrisException httpException)
            {
                // Errors already mapped are logged and passed on; the catches below convert only
                // exceptions that are not already HybrisException.
                LogHelper.WriteDebugLog(httpException.ErrorType + "-" + httpException.ErrorDescription + "-" + httpException.Message + "-" + httpException.InnerException);
                throw httpException;
            }
            catch (SerializationException dEx)
            {
                LogHelper.WriteDebugLog( "Service Path :" + servicePath + "Error :" + dEx.Message + "Exception detail " + dEx.InnerException);
                // A SerializationException becomes 400, with servicePath in the log entry and the
                // exception message in the description.
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "SerializationException\r\n Detail:" + dEx.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
            }
            catch (Exception Ex)
            {
                LogHelper.WriteDebugLog( Ex.Message + "-" + Ex.InnerException ); 
                // Any other exception becomes 400, with its message in the description.
                throw new HybrisException { ErrorCode = 400, ErrorDescription = "Error Connecting To QuotePro. " + Ex.Message, HttpStatus = HttpStatusCode.BadRequest, ErrorType = "" };
            }
        }



        /// <summary>
        /// Lists projects by searching with a single space: UrlEncode turns " " into "+", and the
        /// Replace in SearchHybisProject turns that into "%", so the path segment becomes search/%.
        /// </summary>
        public async Task<projects> GetHybisProject()
        {            
            return await SearchHybisProject(" ");
        }
        /// <summary>
        /// Download all project for a given time period
        /// </summary>
        /// <param name="afterDate">ISO 8601 yyyy-MM-dd'T'HH:mm:ssXXX. ex: 2015-09-30T00:00:00-07:00</param>
        /// <param name="beforeDate">ISO 8601 yyyy-MM-dd'T'HH:mm:ssXXX. ex: 2015-12-30T00:00:00-07:00</param>
        /// <returns></returns>
        public async Task<projects> GetHybisProject(string afterDate, string beforeDate)
        {
           
            projects entity = null;
            // The dates and the current shared token are inserted into the query as given, so the
            // dates must already be in the format shown in the parameter notes.
            string servicePath = string.Format("crmwebservices/projects?after={0}&before={1}&access_token={2}", afterDate, beforeDate, Token.HybrisToken);
            // entity is null and is passed only so that ServiceCall's type parameter becomes
            // projects.
            entity = await ServiceCall(entity, servicePath);
            return entity;
        }
        /// <summary>
        /// Search for a specific Hybis project by a given project name or as % combination stating with
        /// </summary>
        /// <param name="projectName">Project Name</param>
        /// <param name="afterDate">ISO 8601 yyyy-MM-dd'T'HH:mm:ssXXX. ex: 2015-09-30T00:00:00-07:00</param>
        /// <param name="beforeDate">ISO 8601 yyyy-MM-dd'T'HH:mm:ssXXX. ex: 2015-12-30T00:00:00-07:00</param>
        /// <returns></returns>
        public async Task<projects> SearchHybisProject(string projectName, string afterDate, string beforeDate)
        {
            // UrlEncode turns spaces into "+", and the Replace then changes each "+" to "%"; for
            // example "Main St" becomes "Main+St" and then "Main%St". A literal "+" in the name is
            // encoded as %2b first, so it is not affected.
            projectName = HttpUtility.UrlEncode(projectName).Replace('+', '%');
            projects entity = null;
            // The token is read when the path is built, so a renewal during ServiceCall has to
            // swap it inside this string.
            string servicePath = string.Format("crmwebservices/projects/search/{0}?after={1}&before={2}&access_token={3}", projectName, afterDate, beforeDate, Token.HybrisToken);
            entity = await ServiceCall(entity, servicePath);
            return entity;
        }

        public async Task<projects> SearchHybisProject(string projectName)
        {
            // The name is encoded the same way as in the dated search: spaces become "%", so a
            // single space gives the "%" used by GetHybisProject.
            projectName = HttpUtility.UrlEncode(projectName).Replace('+', '%');
            projects entity = null;
            // Without dates, the path carries only the search segment and the token.
            string servicePath = string.Format("crmwebservices/projects/search/{0}?access_token={1}", projectName, Token.HybrisToken);
            entity = await ServiceCall(entity, servicePath);
            return entity;
        }

        /// <summary>
        /// This method is to return quote summary list for a given project Id of Hybis
        /// </summary>
        /// <param name="hybrisProjectId">Hybis Project ID</param>
        /// <returns></returns>
        public async Task<quotes> GetQuotes(string hybrisProjectId)
        {
            quotes entity = null;
            // The project id is placed in the path without encoding, so it must already be valid
            // as a path segment.
            string servicePath = string.Format("crmwebservices/projects/{0}/quotes?access_token={1}", hybrisProjectId, Token.HybrisToken);
            // Returns the quote list deserialized as quotes, or a HybrisException mapped by
            // ServiceCall.
            entity = await ServiceCall(entity, servicePath);
            return entity;
        }
        /// <summary>
        /// This method is to return the all tags detail of a quote from Hybis
        /// </summary>
        /// <param name="HybrisProjectId">Hybis Project Id</param>
        /// <param name="hybrisQuoteUID">Hybis Quote Id</param>
        /// <returns></returns>
        public async Task<tags> GetHybisTags(string HybrisProjectId, string hybrisQuoteUID)
        {
            tags entity = null;
            // Both ids go into the path unencoded, and the reply is deserialized as a tags list.
            string servicePath = string.Format("crmwebservices/projects/{0}/quotes/{1}/tags?access_token={2}", HybrisProjectId, hybrisQuoteUID, Token.HybrisToken);
            entity = await ServiceCall(entity, servicePath);
            return entity;
        }

        public async Task<HybrisEntity> GetHybisTag(string HybrisProjectId, string hybrisQuoteUID, string hybrisTagId)
        {
            HybrisEntity entity = null;
            // Fetches one tag by project, quote and tag id, and deserializes the reply as
            // HybrisEntity rather than as tags.
            string servicePath = string.Format("crmwebservices/projects/{0}/quotes/{1}/tags/{2}?access_token={3}", HybrisProjectId, hybrisQuoteUID, hybrisTagId, Token.HybrisToken);
            entity = await ServiceCall(entity, servicePath);
            return entity;
        }

        /// <summary>
        /// Posts caller-built XML to the submit-tag endpoint; the XML is sent unchanged, and the
        /// reply is deserialized into HybrisEntity.
        /// </summary>
        public async Task<HybrisEntity> SubmitTagsToHybris(string sHybrisxml)
        {
            HybrisEntity entity = null;
           
            // The token is the only query value; the project and tag data must be carried in the
            // XML body.
            string uri =  string.Format("crmwebservices/projects/submit-tag?access_token={0}", Token.HybrisToken);
            // Uses ServicePost, so the submission has no client-side timeout and gets at most one
            // token renewal.
            entity = await ServicePost(entity, uri, sHybrisxml);
            return entity;
        }




    }
}
