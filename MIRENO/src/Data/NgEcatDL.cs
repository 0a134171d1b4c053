/*
 * Calls the newer catalog web service over HTTP and turns its JSON replies into model objects. The
 * constructor reads the service URL and the XUsername header value from app settings into static
 * fields. It must therefore run before any call, and each new instance overwrites both values for
 * all instances. ServiceCall sends GET requests, while ServicePost and ServicePostWithJsonResponse
 * send JSON bodies. Each of the three opens its own HttpClient, blocks on the send, reads the body
 * on success and otherwise raises EcatServiceException. The typed wrappers at the end choose the
 * helper and the result type for projects, tags, tag details and quote XML.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Net;
using Mireno.Common;
using MIRENO.NgModel;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Mireno.Tests")]

namespace MIRENO.Data
{
    internal class NgEcatDL
    {
        static string BaseAddress;
        /// <summary>
        /// Sent as the XUsername request header on every call.
        /// </summary>
        static string AuthToken;
        /// <summary>
        /// A missing or empty setting stops construction: no URL gives an EcatServiceException with
        /// 400 and no token gives one with 401. The URL is checked first, so when both are missing
        /// the 400 error is raised.
        /// </summary>
        public NgEcatDL()
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["NgEcatServiceUrl"]))
            {
                BaseAddress = ConfigurationManager.AppSettings["NgEcatServiceUrl"];
            }
            else
            {
                throw new EcatServiceException()
                {
                    ErrorCode = (int)(HttpStatusCode.BadRequest),
                    ErrorDescription = "Service Path Not Configured.",
                    HttpStatus = HttpStatusCode.BadRequest,
                    ErrorType = "Service Path Missing.",

                };
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["AuthToken"]))
            {
                AuthToken = ConfigurationManager.AppSettings["AuthToken"];
            }
            else
            {
                throw new EcatServiceException()
                {
                    ErrorCode = (int)(HttpStatusCode.Unauthorized),
                    ErrorDescription = "Valid Authentication Token For Ecat Service Call Missing.",
                    HttpStatus = HttpStatusCode.Unauthorized,
                    ErrorType = "Ecat Service Authenticaation Error",

                };
            }
        }

        /// <summary>
        /// Issues a GET to serviceName and, on a success status, reads the body into T through the
        /// Web API client formatters.
        /// </summary>
        internal async Task<T> ServiceCall<T>(T EntityObj, string serviceName)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("XUsername", AuthToken);

                    // .Result waits synchronously before the method's first await; a send failure
                    // surfaces as an AggregateException, and its inner exception is what the catch
                    // block logs and reports.
                    HttpResponseMessage response = client.GetAsync(serviceName).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsAsync<T>();
                    }
                    else
                    {
                        // A response received from the network normally carries stream content
                        // rather than ObjectContent, and in that case the generic description in
                        // the else branch is used.
                        var objContent = (response.Content as ObjectContent);
                        if (objContent != null)
                        {
                            var content = objContent.Value;
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode.ToString() + "  Content:" + content.ToString() + "Url:" + BaseAddress + serviceName);
                            throw new EcatServiceException()
                            {
                                ErrorCode = (int)(response.StatusCode),
                                ErrorDescription = content.ToString(),
                                HttpStatus = response.StatusCode,
                                ErrorType = response.ReasonPhrase,

                            };
                        }
                        else
                        {                         
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode.ToString() + "  Content:" + response.ReasonPhrase + "," + response.RequestMessage?.ToString() + "Url:" + BaseAddress + serviceName);
                            throw new EcatServiceException()
                            {
                                ErrorCode = (int)(response.StatusCode),
                                ErrorDescription = "Error Connecting Ecat Services",
                                HttpStatus = response.StatusCode,
                                ErrorType = response.ReasonPhrase,

                            };
                        }
                    }
                }


            }
            catch (EcatServiceException)
            {
                // A failed status keeps its own code and description.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is replaced by a new one with code 400; the description
                // prefers the inner exception's message, such as the network error wrapped by
                // .Result.
                LogHelper.WriteDebugLog(ex.InnerException?.ToString() + "  Url:" + BaseAddress + serviceName);
                throw new EcatServiceException()
                {
                    ErrorCode = (int)(HttpStatusCode.BadRequest),
                    ErrorDescription = ex.InnerException?.Message ?? ex.Message,
                    HttpStatus = HttpStatusCode.BadRequest,
                    ErrorType = ex.GetType().ToString(),

                };
            }
        }

        /// <summary>
        /// Posts postBody as UTF-8 JSON and, on success, reads the body as a string and
        /// deserializes it with Mireno.Common.Utility.Deserialize instead of the formatters; status
        /// and exception handling match ServiceCall.
        /// </summary>
        internal async Task<T> ServicePost<T>(T EntityObj, string serviceName, string postBody)
        {

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("XUsername", AuthToken);

                    HttpResponseMessage response = client.PostAsync(serviceName, new StringContent(postBody, Encoding.UTF8, "application/json")).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync();
                        return Mireno.Common.Utility.Deserialize<T>(jsonContent);
                    }
                    else
                    {
                        var objContent = (response.Content as ObjectContent);
                        if (objContent != null)
                        {
                            var content = objContent.Value;
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode.ToString() + "  Content:" + content.ToString() + "Url:" + BaseAddress + serviceName);
                            throw new EcatServiceException()
                            {
                                ErrorCode = (int)(response.StatusCode),
                                ErrorDescription = content.ToString(),
                                HttpStatus = response.StatusCode,
                                ErrorType = response.ReasonPhrase,

                            };
                        }
                        else
                        {
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode.ToString() + "  Content:" + response.ReasonPhrase + "," + response.RequestMessage?.ToString() + "Url:" + BaseAddress + serviceName);
                            throw new EcatServiceException()
                            {
                                ErrorCode = (int)(response.StatusCode),
                                ErrorDescription = "Error Connecting Ecat Services",
                                HttpStatus = response.StatusCode,
                                ErrorType = response.ReasonPhrase,

                            };
                        }
                    }
                }

            }
            catch (EcatServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebugLog(ex.InnerException?.ToString() + "  Url:" + BaseAddress + serviceName);
                throw new EcatServiceException()
                {
                    ErrorCode = (int)(HttpStatusCode.BadRequest),
                    ErrorDescription = ex.InnerException?.Message ?? ex.Message,
                    HttpStatus = HttpStatusCode.BadRequest,
                    ErrorType = ex.GetType().ToString(),

                };
            }
        }
        /// <summary>
        /// Sends the same post as ServicePost but reads success bodies with ReadAsAsync. Its error
        /// descriptions name serviceName and the reason phrase, and its catch blocks neither log
        /// nor use inner exception messages.
        /// </summary>
        internal async Task<T> ServicePostWithJsonResponse<T>(T EntityObj, string serviceName, string postBody)
        {

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("XUsername", AuthToken);

                    HttpResponseMessage response = client.PostAsync(serviceName, new StringContent(postBody, Encoding.UTF8, "application/json")).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsAsync<T>();
                    }
                    else
                    {
                        var objContent = (response.Content as ObjectContent);
                        if (objContent != null)
                        {
                            var content = objContent.Value;
                            LogHelper.WriteDebugLog("Service Status:" + response.StatusCode.ToString() + "  Content:" + content.ToString() + "Url:" + BaseAddress + serviceName);
                            EcatServiceException errException = new EcatServiceException()
                            {
                                ErrorCode = (int)(response.StatusCode),
                                ErrorDescription = "Error Calling Ecat Services ,("+ serviceName + ")  Detail:" + response.ReasonPhrase + ", " + content.ToString(),
                                HttpStatus = response.StatusCode,
                                ErrorType = response.ReasonPhrase,

                            };
                            throw errException;
                        }
                        else
                        {                          
                            throw new EcatServiceException()
                            {
                                ErrorCode = (int)(response.StatusCode),
                                ErrorDescription = "Error Calling Ecat Services ,(" + serviceName + ")  Detail:" + response.ReasonPhrase,
                                HttpStatus = response.StatusCode,
                                ErrorType = response.ReasonPhrase,

                            };
                        }
                    }
                }

            }
            catch(SerializationException ex)
            {
                // This handler comes before the general one, so serialization failures get their
                // own description and an empty ErrorType.
                throw new EcatServiceException()
                {
                    ErrorCode = (int)(HttpStatusCode.BadRequest),
                    ErrorDescription = "SerializationException\r\n Detail:"+ex.Message,
                    HttpStatus = HttpStatusCode.BadRequest,
                    ErrorType = "",

                };
            }
            catch (EcatServiceException)
            {
                // Status errors raised above keep their status and description.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is replaced by a 400 exception whose description starts
                // with "Error Connecting To Ecat." followed by the caught exception's message.
                throw new EcatServiceException()
                {
                    ErrorCode = (int)(HttpStatusCode.BadRequest),
                    ErrorDescription = "Error Connecting To Ecat. "+ex.Message,
                    HttpStatus = HttpStatusCode.BadRequest,
                    ErrorType = ex.GetType().ToString(),

                };
            }
        }
        /// <summary>
        /// Projects starts as null and is replaced by the GET result; a JSON null body leaves it
        /// null.
        /// </summary>
        internal async Task<List<Project>> GetProjects(string serviceName)
        {
            List<Project> Projects = null;
            Projects = await ServiceCall<List<Project>>(Projects, serviceName);

            return Projects;

        }

        internal async Task<List<Tag>> GetTags(string serviceName)
        {
            List<Tag> tags = new List<Tag>();
            // The same fixed body is sent with every tag request: one Key/Value pair holding
            // IsSAPSupported and the string TRUE.
            string postBody = "{\"Key\": \"IsSAPSupported\" , \"Value\": \"TRUE\"}";

            // The empty list created above is not merged with the result; the returned list is
            // whatever the service sent back.
            tags = await ServicePostWithJsonResponse<List<Tag>>(tags, serviceName, postBody);
            return tags;

        }

        /// <summary>
        /// Reads one tag's information with a GET; a JSON null body yields null.
        /// </summary>
        internal async Task<TagInformation> GetTagInformation(string serviceName)
        {
            TagInformation TagInfo = null;
            TagInfo = await ServiceCall<TagInformation>(TagInfo, serviceName);
            return TagInfo;

        }

        /// <summary>
        /// Reads one tag's configuration with a GET, the same way as GetTagInformation.
        /// </summary>
        internal async Task<TagConfiguration> GetTagConfiguration(string serviceName)
        {
            TagConfiguration TagConfig = null;
            TagConfig = await ServiceCall<TagConfiguration>(TagConfig, serviceName);
            return TagConfig;

        }

        /// <summary>
        /// The caller supplies the whole JSON body, and ServicePost parses the reply with
        /// Utility.Deserialize rather than the formatters.
        /// </summary>
        public async Task<HybrisEntity> GetHybrisXmlByTags(string serviceName, string postBody)
        {
            HybrisEntity hb = null;           
            hb = await ServicePost<HybrisEntity>(hb, serviceName, postBody);
            return hb;
        }
    }
}
