/*
 * Fetches project lists, tag lists, single tag details and commerce quote XML from the legacy
 * catalog component through LegacyToHybrisXFer.LegacyECATPull. Each method builds its command XML
 * with LegacyCommand, creates a new pull object and sends the command. The first three methods
 * load the command into an MSXML DOMDocument30 and call Pull, while GetHybrisXML passes a plain
 * string to PullNGECAT. In those first three, a response containing the text errorMessage is read
 * as a LegacyECAT error. Every failure is written to the debug log and leaves the method as a
 * LegacyECatException, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using Mireno.Common;
using MIRENO.Legacy.LegacyModel;

namespace MIRENO.Data
{
    internal class LegacyDL
    {
        internal LegacyDL()
        {

        }

        /// <summary>
        /// Requests the project list and deserializes the response XML into PROJECTLIST.
        /// </summary>
        internal PROJECTLIST GetProjects()
        {
            try
            {

                MSXML2.IXMLDOMDocument2 cmd = new MSXML2.DOMDocument30Class();
                cmd.loadXML(LegacyCommand.GetProjectList());
                LegacyToHybrisXFer.LegacyECATPull pullObj = new LegacyToHybrisXFer.LegacyECATPull();
                MSXML2.IXMLDOMDocument2 dom = pullObj.Pull(ref cmd);

                // This is a plain substring test on the whole response: any reply containing the
                // text errorMessage, even inside a project or tag value, is parsed as a LegacyECAT
                // error instead.
                if (dom.xml.ToString().Contains("errorMessage"))
                {
                    LegacyECAT err = Utility.Deserialize<LegacyECAT>(dom.xml.ToString());
                    LogHelper.WriteDebugLog("Method Name : GetProjects()  for Legact Ecat , " + dom.xml.ToString());
                    throw new LegacyECatException("Error in LegacyECATIntegration Component : " + err.errorMessage);
                }

                return Utility.Deserialize<PROJECTLIST>(dom.xml);
            }
            catch (LegacyECatException)
            {
                // The component's own error, thrown just above, keeps its message.
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception from the try block is logged and replaced by a
                // LegacyECatException whose detail is the inner exception text, or nothing after
                // "Detail:" when there is no inner exception.
                LogHelper.WriteDebugLog("Method Name : GetProjects()  for Legact Ecat , " + ex.Message + "--" + ex.InnerException?.ToString());

                throw new LegacyECatException("Error in LegacyECATIntegration Component. Detail:" + ex.InnerException?.ToString());

            }

        }

        /// <summary>
        /// Follows the same flow as GetProjects for the tags of one project, and also writes the
        /// command and the raw response to the debug log.
        /// </summary>
        internal TAGLIST GetTags(string projectName)
        {
            try
            {
                MSXML2.IXMLDOMDocument2 cmd = new MSXML2.DOMDocument30Class();
                cmd.loadXML(LegacyCommand.GetTagList(projectName));

                LogHelper.WriteDebugLog("Ecat Method Name : GetTags() Started , Command XML  :" + cmd.xml);


                LegacyToHybrisXFer.LegacyECATPull pullObj = new LegacyToHybrisXFer.LegacyECATPull();
                MSXML2.IXMLDOMDocument2 dom = pullObj.Pull(ref cmd);

                LogHelper.WriteDebugLog("Ecat Method Name : GetTags() response xml :" + dom.xml);
                if (dom.xml.ToString().Contains("errorMessage"))
                {
                    LegacyECAT err = Utility.Deserialize<LegacyECAT>(dom.xml.ToString());
                    LogHelper.WriteDebugLog("Ecat Method Name : GetTags()  for Legact Ecat , " + dom.xml.ToString());
                    throw new LegacyECatException("Error in LegacyECATIntegration Component : " + err.errorMessage);
                }

                return Utility.Deserialize<TAGLIST>(dom.xml);
            }
            catch (LegacyECatException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebugLog("Ecat Method Name : GetTags()  for Legact Ecat , " + ex.Message + "--" + ex.InnerException?.ToString());

                throw new LegacyECatException("Error in LegacyECATIntegration Component. Detail:" + ex.InnerException?.ToString());

            }

        }

        /// <summary>
        /// Returns the raw response XML as a string rather than a model; DataType defaults to "0"
        /// and is passed to LegacyCommand.GetTags unchanged.
        /// </summary>
        internal string GetTagDetail(string projectName, string TagName, string PDSG, string DataType = "0")
        {
            try
            {

                MSXML2.IXMLDOMDocument2 cmd = new MSXML2.DOMDocument30Class();
                cmd.loadXML(LegacyCommand.GetTags(projectName, TagName, PDSG, DataType));
                LegacyToHybrisXFer.LegacyECATPull pullObj = new LegacyToHybrisXFer.LegacyECATPull();
                MSXML2.IXMLDOMDocument2 dom = pullObj.Pull(ref cmd);

                if (dom.xml.ToString().Contains("errorMessage"))
                {
                    LegacyECAT err = Utility.Deserialize<LegacyECAT>(dom.xml.ToString());
                    LogHelper.WriteDebugLog("Method Name : GetTagDetail()  for Legact Ecat , " + dom.xml.ToString());
                    throw new LegacyECatException("Error in LegacyECATIntegration Component : " + err.errorMessage);
                }

                return dom.xml.ToString();
            }
            catch (LegacyECatException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebugLog("Method Name : GetTagDetail()  for Legact Ecat , " + ex.Message + "--" + ex.InnerException?.ToString());

                throw new LegacyECatException("Error in LegacyECATIntegration Component. Detail:" + ex.InnerException?.ToString());

            }

        }

        /// <summary>
        /// Builds a tag fragment from the selected tags, wraps it in the command from
        /// LegacyCommand.GetHybrisXML and sends it as a string through PullNGECAT instead of a DOM
        /// document.
        /// </summary>
        internal HybrisEntity GetHybrisXML(string projectName,List<TAG> tags)
        {
            try
            {
                string commandXml = string.Empty;
                StringBuilder strTags = new StringBuilder();
                foreach(TAG tag in tags)
                {
                    // Adds one element per tag with escaped values, e.g. PDSG A1 and NAME T1 give
                    // <Tag PDSG='A1'>T1</Tag>; an empty list gives an empty fragment.
                    strTags.Append(string.Format("<Tag PDSG='{0}'>{1}</Tag>", SecurityElement.Escape(tag.PDSG), SecurityElement.Escape(tag.NAME)));
                }

                
                commandXml = LegacyCommand.GetHybrisXML(projectName, strTags.ToString());
                
                LogHelper.WriteDebugLog("Ecat Method Name : GetHybrisXML() Started , Command XML  :" + commandXml);

                LegacyToHybrisXFer.LegacyECATPull pullObj = new LegacyToHybrisXFer.LegacyECATPull();
                string response = pullObj.PullNGECAT(ref commandXml);

                LogHelper.WriteDebugLog("Ecat Method Name : GetHybrisXML() response xml :" + response);
                // Only this exact user-cancel reply becomes an empty HybrisEntity; there is no
                // errorMessage check in this method, so any other reply goes straight to
                // deserialization.
                if(response.Contains("<LegacyECAT><returnError>-1</returnError><errorMessage>User Canceled</errorMessage></LegacyECAT>"))
                {
                    return new HybrisEntity();
                }
                return Utility.Deserialize<HybrisEntity>(response);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, only ex.Message is logged here.
                LogHelper.WriteDebugLog("Ecat Method Name : GetHybrisXML()  for Legact Ecat , " + ex.Message);

                throw new LegacyECatException("Error in LegacyECATIntegration Component. Detail:" + ex.InnerException?.ToString());

            }
        }
    }
}
