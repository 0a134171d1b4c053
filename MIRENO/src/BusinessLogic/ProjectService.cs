/*
 * Serves a project's tags and quote payloads from one of two back ends, chosen by a flag held in a
 * static field: the legacy catalog (LegacyDL, addressed by project name) or the newer service
 * (NgEcatDL, addressed by project ID). Tag loading maps either back end's records into TagEntity
 * objects, each with a ValidForImport code and a TAGID. Payload building sends the selected tags
 * back to the same back end, then fills missing attributes and reformats dates in the returned
 * HybrisEntity. The quote-mapping methods read and write project-to-quote links through MirenoDBCls;
 * in legacy mode the project key is a Guid derived from the project name. Set the flag through the
 * constructor before other calls, since every method that branches reads it.
 */
using Newtonsoft.Json;
using Mireno.Common;
using MIRENO.Data;
using MIRENO.Legacy.LegacyModel;
using MIRENO.Model.UI;
using MIRENO.NgModel;
using MirenoDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIRENO.BusinessLogic
{
    internal class ProjectService
    {
        /// <summary>
        /// Static, so one value is shared by every ProjectService in the process. The last
        /// ProjectService(bool) constructed picks the back end for all instances, and the value
        /// stays false until such a constructor runs.
        /// </summary>
        private static bool NgEcatEnabled;
        /// <summary>
        /// Leaves the shared flag as it was, so an instance made this way uses whichever back end
        /// was last chosen.
        /// </summary>
        public ProjectService()
        {
            
        }
        public ProjectService(bool IsNgEcat)
        {
            NgEcatEnabled = IsNgEcat;
        }
        /// <summary>
        /// Picks the back end from the shared flag. The legacy path reads only projectName and the
        /// new path reads only ProjectID, so the unused argument has no effect.
        /// </summary>
        internal TagEntityList GetTags(string projectName, string ProjectID)
        {
            if (NgEcatEnabled)
            {
                return GetNgTags(ProjectID);
            }
            else
            {
                return GetLegacyTags(projectName);
            }
        }

        /// <summary>
        /// Same dispatch, but on the legacy path XR and SD3 tags are left out of the result and
        /// reported through IsXrProject instead. On the new path IsXrProject is not touched and
        /// keeps the caller's value.
        /// </summary>
        internal TagEntityList GetTags(string projectName, string ProjectID, ref bool IsXrProject)
        {
            if (NgEcatEnabled)
            {
                return GetNgTags(ProjectID);
            }
            else
            {
                return GetLegacyTags(projectName , ref IsXrProject);
            }
        }




        /// <summary>
        /// Expects tags from GetTags under the same flag. The new path needs only each TAGID. The
        /// legacy path needs name, PDSG and last-modified date, and only the GetTags overload with
        /// IsXrProject fills LASTMODIFIEDDATE.
        /// </summary>
        internal HybrisEntity GetHybrisXmlByTags(string projectName, List<TagEntity> tags, string sHybrisProjectId, string sHybrisQuoteId)
        {
            if (NgEcatEnabled)
            {
                // Two tags give an array of two Guid strings in list order, which is later
                // serialized as a JSON array.
                var TagIds = new string[tags.Count()];
                for (int i = 0; i < tags.Count(); i++)
                {
                    TagIds[i] = tags[i].TAGID.ToString();
                }
                return GetNGHybrisXmlByTags(TagIds, sHybrisProjectId, sHybrisQuoteId);
            }
            else
            {
                // Only NAME, PDSG and LASTMODIFIEDDATE are copied into the legacy request model;
                // every other TAG property stays at its default.
                List<TAG> legacyTags = new List<TAG>();
                foreach (TagEntity tag in tags)
                {
                    TAG calltag = new TAG();
                    calltag.NAME = tag.TagName;
                    calltag.PDSG = tag.PDSG;
                    calltag.LASTMODIFIEDDATE = tag.LASTMODIFIEDDATE;
                    legacyTags.Add(calltag);
                }
                return GetLegacyHybrisXmlByTags(projectName, legacyTags, sHybrisProjectId, sHybrisQuoteId);
            }
        }

        /// <summary>
        /// Loads the named legacy project's tags and keeps XR and SD3 tags in the list, giving them
        /// code "0".
        /// </summary>
        private TagEntityList GetLegacyTags(string projectName)
        {
            LogHelper.WriteDebugLog("Inside Legacy Method : GetLegacyTags - Parameters ProjectName:" + projectName);
            LegacyDL legacyService = new LegacyDL();
            var tagList = legacyService.GetTags(projectName);
            // Only records whose DATATYPE is the string "0" are kept; the rest are dropped before
            // mapping.
            var tagres = tagList.TAG.Where(t => t.DATATYPE == "0");
            TagEntityList tagEntities = new TagEntityList();
            tagEntities.TAG = new List<TagEntity>();
            foreach (var item in tagres)
            {
                TagEntity tagEntity = new TagEntity();
                // TAGID is derived from the pipe-joined key, for example "Plant|AB1|42" for
                // project Plant, PDSG AB1 and ID 42. GetLegacyHybrisXmlByTags rebuilds the same
                // shape for ECAT_TAGID.
                var projectTag = projectName + "|" + item.PDSG + "|" + item.ID;
                tagEntity.TAGID = Utility.GetGuid(projectTag);
                tagEntity.TagName = item.NAME;
                tagEntity.PDSG = item.PDSG;
                tagEntity.ID = item.ID;
                tagEntity.TagVersion = item.TAGVERSION;
                // Codes are checked in order. A PDSG starting with XR or SD3 in any case gives "0"
                // (e.g. "xr5" upper-cases to "XR5"). Otherwise, VALID "-1" with UPTODATE "0" gives
                // "2", VALID "-1" with any other UPTODATE gives "0", and any VALID other than "-1"
                // gives "1". PDSG must be non-null, or ToUpper throws.
                if (tagEntity.PDSG.ToUpper().StartsWith("XR") || tagEntity.PDSG.ToUpper().StartsWith("SD3"))
                    tagEntity.ValidForImport = "0";
                else if (item.VALID == "-1")
                {
                    if (item.UPTODATE == "0")
                    {
                        tagEntity.ValidForImport = "2";
                    }
                    else
                    {
                        tagEntity.ValidForImport = "0";
                    }
                }
                else
                    tagEntity.ValidForImport = "1";


                tagEntities.TAG.Add(tagEntity);
            }

            return tagEntities;

        }

        /// <summary>
        /// Variant that leaves XR and SD3 tags out of the result and sets IsXrProject when at least
        /// one is seen. It also copies LASTMODIFIEDDATE.
        /// </summary>
        private TagEntityList GetLegacyTags(string projectName, ref bool IsXrProject)
        {
            LogHelper.WriteDebugLog("Inside Legacy Method : GetLegacyTags - Parameters ProjectName:" + projectName);
            LegacyDL legacyService = new LegacyDL();
            var tagList = legacyService.GetTags(projectName);
            var tagres = tagList.TAG.Where(t => t.DATATYPE == "0");
            TagEntityList tagEntities = new TagEntityList();
            tagEntities.TAG = new List<TagEntity>();
            // Reset first, so that a true passed in by the caller does not survive for a project
            // without XR or SD3 tags.
            IsXrProject = false;
            foreach (var item in tagres)
            {
                if (item.PDSG.ToUpper().StartsWith("XR") || item.PDSG.ToUpper().StartsWith("SD3"))
                    IsXrProject = true;
                else
                {
                    TagEntity tagEntity = new TagEntity();
                    var projectTag = projectName + "|" + item.PDSG + "|" + item.ID;
                    tagEntity.TAGID = Utility.GetGuid(projectTag);
                    tagEntity.TagName = item.NAME;
                    tagEntity.LASTMODIFIEDDATE = item.LASTMODIFIEDDATE;
                    tagEntity.PDSG = item.PDSG;
                    tagEntity.ID = item.ID;
                    tagEntity.TagVersion = item.TAGVERSION;

                    // Same code rules as the other overload minus the XR/SD3 case, which cannot
                    // reach this point. VALID "-1" with UPTODATE "0" gives "2", VALID "-1"
                    // otherwise gives "0", and anything else gives "1".
                    if (item.VALID == "-1")
                    {
                        if (item.UPTODATE == "0")
                        {
                            tagEntity.ValidForImport = "2";
                        }
                        else
                        {
                            tagEntity.ValidForImport = "0";
                        }
                    }
                    else
                        tagEntity.ValidForImport = "1";



                    tagEntities.TAG.Add(tagEntity);
                }
                
            }

            return tagEntities;

        }

        /// <summary>
        /// Requests one tag's detail from the legacy service by project, tag name and PDSG, always
        /// with data type "0", and returns the raw string reply.
        /// </summary>
        private string GetLegacyTagDetail(string projectName, string TagName, string PDSG)
        {
            LegacyDL legacyService = new LegacyDL();
            string output = legacyService.GetTagDetail(projectName, TagName, PDSG, "0");
            return output;
        }

        /// <summary>
        /// Asks the legacy service for the payload of the given tags, then stamps the caller's
        /// platform project and quote IDs and normalises each tag. If the reply has no TAGS, the
        /// entity is returned as received, without the IDs set.
        /// </summary>
        private HybrisEntity GetLegacyHybrisXmlByTags(string projectName, List<TAG> tags, string sHybrisProjectId, string sHybrisQuoteId)
        {
            LegacyDL legacyService = new LegacyDL();

            HybrisEntity hybrisEnity = legacyService.GetHybrisXML(projectName, tags);
            if (hybrisEnity.TAGS != null)
            {
                hybrisEnity.HYBRIS_ID = sHybrisProjectId;
                hybrisEnity.ATTRIBUTES_LIST.JOB.HYBRIS_ID = sHybrisQuoteId;
                // Uses the same Guid derivation from the project name that the mapping methods use
                // as the legacy project key.
                hybrisEnity.ATTRIBUTES_LIST.JOB.ECAT_PROJECTID = Utility.GetGuid(projectName).ToString();
                //Need to convert Hybris Xml last modified date into new format
                foreach (var tag in hybrisEnity.TAGS)
                {
                    tag.LAST_MODIFIED = Utility.DataFormatForHybrisfrmNg(tag.LAST_MODIFIED);

                    //Generate ECAT_TAGID Guid - legacyModel
                    var tagId = hybrisEnity.ATTRIBUTES_LIST.JOB.LEGACY_PROJECTNAME + "|" + tag.ATTRIBUTES_LIST.PDSG + "|" + tag.ATTRIBUTES_LIST.LEGACY_TAGID;
                    // The key is built from JOB.LEGACY_PROJECTNAME rather than the projectName
                    // argument, in the same Project|PDSG|ID shape as TAGID in GetLegacyTags.
                    tag.ECAT_TAGID = Utility.GetGuid(tagId).ToString();


                    foreach (var BaseUnit in tag.BASEUNITS)
                    {
                        
                        // A null or empty cost becomes an empty string, so each base unit ends
                        // with a non-null UNITCOST.
                        if(string.IsNullOrEmpty(BaseUnit.ATTRIBUTES_LIST.UNITCOST))
                        {
                            BaseUnit.ATTRIBUTES_LIST.UNITCOST = "";
                        }

                        // Each component's optional text attributes and SAP_XML get the same
                        // null-to-empty treatment. Unlike the new path, PREORDERREQ defaults to an
                        // empty string here and CFM is not reformatted.
                        foreach (var Component in BaseUnit.COMPONENTS)
                        {
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.UNITCOST))
                            {
                                Component.ATTRIBUTES_LIST.UNITCOST = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.TON))
                            {
                                Component.ATTRIBUTES_LIST.TON = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.CFM))
                            {
                                Component.ATTRIBUTES_LIST.CFM = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE1))
                            {
                                Component.ATTRIBUTES_LIST.ATTRIBUTE1 = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE2))
                            {
                                Component.ATTRIBUTES_LIST.ATTRIBUTE2 = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE3))
                            {
                                Component.ATTRIBUTES_LIST.ATTRIBUTE3 = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE4))
                            {
                                Component.ATTRIBUTES_LIST.ATTRIBUTE4 = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE5))
                            {
                                Component.ATTRIBUTES_LIST.ATTRIBUTE5 = "";
                            }
                            if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.PREORDERREQ))
                            {
                                Component.ATTRIBUTES_LIST.PREORDERREQ = "";
                            }
                            // A missing ETO is replaced by an object with empty value and
                            // description; an existing ETO is kept exactly as the legacy service
                            // sent it.
                            if (Component.ATTRIBUTES_LIST.ETO==null)
                            {
                                Component.ATTRIBUTES_LIST.ETO = new PROJECTTAGSTAGBASEUNITSBASEUNITCOMPONENTSCOMPONENTATTRIBUTES_LISTETO();
                                Component.ATTRIBUTES_LIST.ETO.Value = "";
                                Component.ATTRIBUTES_LIST.ETO.ETODESCRIPTION = "";
                            }

                            if (string.IsNullOrEmpty(Component.SAP_XML))
                            {
                                Component.SAP_XML = "";
                            }
                        }
                    }
                }
            }

            return hybrisEnity;

        }

        /// <summary>
        /// Fetches the project's tag list from the new service, maps each tag to a TagEntity and
        /// returns the list sorted by name.
        /// </summary>
        private TagEntityList GetNgTags(string ProjectID)
        {
            LogHelper.WriteDebugLog("Inside NG Method : GetNgTags - Parameters ProjectID:" + ProjectID);
            NgEcatDL ngService = new NgEcatDL();
            try
            {
                // ProjectID goes into the relative URL as given, e.g.
                // "Tag/GetTagListEx?projectId=123".
                var url = string.Format(ServiceName.GetTagList, ProjectID);
                // GetAwaiter().GetResult() blocks like Result but throws the call's own
                // exception, so a service error reaches the EcatServiceException catch below.
                List<MIRENO.NgModel.Tag> tagList = ngService.GetTags(url).GetAwaiter().GetResult();
                TagEntityList tagTrans = new TagEntityList();
                tagTrans.TAG = new List<TagEntity>();
                foreach (MIRENO.NgModel.Tag tag in tagList)
                {
                    TagEntity tagEntity = new TagEntity();
                    // Guid.Parse throws on a TagId that is not a Guid string, and that exception
                    // ends in the general catch.
                    tagEntity.TAGID = Guid.Parse(tag.TagId);
                    tagEntity.TagName = tag.TagName;
                    // New-service tags carry no PDSG or legacy ID, so both are set to empty
                    // strings.
                    tagEntity.PDSG = "";
                    tagEntity.ID = "";
                    tagEntity.TagVersion = tag.TagVersion;
                    tagEntity.TagModel = tag.TagModel;
                    tagEntity.TagQty = tag.TagQty;

                    // Status 1 gives "0" and every other status gives "1"; this path never
                    // produces code "2".
                    if (tag.Status == 1)
                        tagEntity.ValidForImport = "0";
                    else
                        tagEntity.ValidForImport = "1";

                    tagTrans.TAG.Add(tagEntity);
                }
                // Sorts in place with culture-sensitive String.CompareTo, so every TagName must be
                // non-null.
                tagTrans.TAG.Sort((t1, t2) => t1.TagName.CompareTo(t2.TagName));
                return tagTrans;
            }
            catch (Mireno.Common.EcatServiceException exe)
            {
                // Service errors pass through; every other exception becomes a PMTBLException.
                throw exe;
            }
            catch (Exception e)
            {
                throw new Mireno.Common.PMTBLException("Error in MIRENO BusinessLayer Component", e);
            }
        }

        /// <summary>
        /// Sends the tag IDs as a JSON array to the integration endpoint and stamps the platform
        /// IDs. It then normalises dates, ETO flags, CFM values and missing attributes of every
        /// base unit and component. Any failure other than EcatServiceException is rethrown as
        /// PMTBLException carrying the original message.
        /// </summary>
        private HybrisEntity GetNGHybrisXmlByTags(string[] tags, string sHybrisProjectId, string sHybrisQuoteId)
        {
            NgEcatDL ngService = new NgEcatDL();
            try
            {
                // Two IDs give a string like ["id1","id2"].
                string TagIds = JsonConvert.SerializeObject(tags);
                HybrisEntity hybrisEnity = ngService.GetHybrisXmlByTags(ServiceName.SendTagsXmlHybrisFormat, TagIds).GetAwaiter().GetResult();
                hybrisEnity.HYBRIS_ID = sHybrisProjectId;
                hybrisEnity.ATTRIBUTES_LIST.JOB.HYBRIS_ID = sHybrisQuoteId;
                

                // TAGS and each BASEUNITS must be non-null here; only COMPONENTS is checked before
                // use.
                foreach (var tag in hybrisEnity.TAGS)
                {
                    tag.LAST_MODIFIED = Utility.DataFormatForHybrisfrmNg(tag.LAST_MODIFIED);

                    foreach (var BaseUnit in tag.BASEUNITS)
                    {
                        if (string.IsNullOrEmpty(BaseUnit.ATTRIBUTES_LIST.UNITCOST))
                        {
                            BaseUnit.ATTRIBUTES_LIST.UNITCOST = "";
                        }

                        // A missing pre-order flag defaults to "0" on this path.
                        if (string.IsNullOrEmpty(BaseUnit.ATTRIBUTES_LIST.PREORDERREQ))
                        {
                            BaseUnit.ATTRIBUTES_LIST.PREORDERREQ = "0";
                        }

                        // A CFM that is present is parsed as a double in the current culture and
                        // rounded with Convert.ToInt32, which rounds halves to even: "12.7"
                        // becomes "13" and "12.5" becomes "12". A non-numeric value throws and
                        // ends as PMTBLException.
                        if (string.IsNullOrEmpty(BaseUnit.ATTRIBUTES_LIST.CFM))
                        {
                            BaseUnit.ATTRIBUTES_LIST.CFM = "";
                        }
                        else
                            BaseUnit.ATTRIBUTES_LIST.CFM = Convert.ToInt32(double.Parse(BaseUnit.ATTRIBUTES_LIST.CFM)).ToString();

                        // ETO becomes a digit flag. Null becomes an empty ETO. "false" in any case
                        // becomes "0" with the description cleared, and "true" becomes "1" with
                        // its description kept. Any other value, or a null Value, is left as is.
                        if (BaseUnit.ATTRIBUTES_LIST.ETO==null)
                        {
                            BaseUnit.ATTRIBUTES_LIST.ETO = new PROJECTTAGSTAGBASEUNITSBASEUNITATTRIBUTES_LISTETO();
                            BaseUnit.ATTRIBUTES_LIST.ETO.Value = "";
                            BaseUnit.ATTRIBUTES_LIST.ETO.ETODESCRIPTION = "";
                        }
                        else if (BaseUnit.ATTRIBUTES_LIST.ETO != null)
                        {
                            if (BaseUnit.ATTRIBUTES_LIST.ETO.Value != null)
                            {
                                if (BaseUnit.ATTRIBUTES_LIST.ETO.Value.ToUpper() == "FALSE")
                                {
                                    BaseUnit.ATTRIBUTES_LIST.ETO.Value = "0";
                                    BaseUnit.ATTRIBUTES_LIST.ETO.ETODESCRIPTION = "";
                                }
                                else if (BaseUnit.ATTRIBUTES_LIST.ETO.Value.ToUpper() == "TRUE")
                                {
                                    BaseUnit.ATTRIBUTES_LIST.ETO.Value = "1";
                                }
                            }
                        }

                        // Components get the same treatment as base units: empty defaults,
                        // PREORDERREQ "0", rounded CFM and digit ETO flags.
                        if (BaseUnit.COMPONENTS != null)
                        {
                            foreach (var Component in BaseUnit.COMPONENTS)
                            {
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.UNITCOST))
                                {
                                    Component.ATTRIBUTES_LIST.UNITCOST = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.TON))
                                {
                                    Component.ATTRIBUTES_LIST.TON = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.CFM))
                                {
                                    Component.ATTRIBUTES_LIST.CFM = "";
                                }
                                else
                                {
                                    Component.ATTRIBUTES_LIST.CFM = Convert.ToInt32(double.Parse(Component.ATTRIBUTES_LIST.CFM)).ToString();
                                }

                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE1))
                                {
                                    Component.ATTRIBUTES_LIST.ATTRIBUTE1 = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE2))
                                {
                                    Component.ATTRIBUTES_LIST.ATTRIBUTE2 = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE3))
                                {
                                    Component.ATTRIBUTES_LIST.ATTRIBUTE3 = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE4))
                                {
                                    Component.ATTRIBUTES_LIST.ATTRIBUTE4 = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.ATTRIBUTE5))
                                {
                                    Component.ATTRIBUTES_LIST.ATTRIBUTE5 = "";
                                }
                                if (string.IsNullOrEmpty(Component.ATTRIBUTES_LIST.PREORDERREQ))
                                {
                                    Component.ATTRIBUTES_LIST.PREORDERREQ = "0";
                                }
                                if (Component.ATTRIBUTES_LIST.ETO == null)
                                {
                                    Component.ATTRIBUTES_LIST.ETO = new PROJECTTAGSTAGBASEUNITSBASEUNITCOMPONENTSCOMPONENTATTRIBUTES_LISTETO();
                                    Component.ATTRIBUTES_LIST.ETO.Value = "";
                                    Component.ATTRIBUTES_LIST.ETO.ETODESCRIPTION = "";
                                }
                                else if (Component.ATTRIBUTES_LIST.ETO.Value != null)
                                {
                                    if (Component.ATTRIBUTES_LIST.ETO.Value.ToUpper() == "FALSE")
                                    {
                                        Component.ATTRIBUTES_LIST.ETO.Value = "0";
                                        Component.ATTRIBUTES_LIST.ETO.ETODESCRIPTION = "";
                                    }
                                    else if (Component.ATTRIBUTES_LIST.ETO.Value.ToUpper() == "TRUE")
                                    {
                                        Component.ATTRIBUTES_LIST.ETO.Value = "1";
                                    }
                                }

                                if (string.IsNullOrEmpty(Component.SAP_XML))
                                {
                                    Component.SAP_XML = "";
                                }
                            }
                        }
                    }
                }
                return hybrisEnity;
            }
            catch (Mireno.Common.EcatServiceException exe)
            {
                throw exe;
            }
            catch (Exception e)
            {
                throw new Mireno.Common.PMTBLException("Error in MIRENO BusinessLayer Component: " + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// In legacy mode the ProjectID argument is ignored and replaced by the Guid string derived
        /// from ProjectName, which matches ECAT_PROJECTID in the legacy payload. In new mode
        /// ProjectID is used as given.
        /// </summary>
        public QuoteMapper GetQuoteMappingByProjectId(string ProjectID,string ProjectName)
        {
            if (NgEcatEnabled)
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                return objMirenoDBCls.GetQuoteMappingByProjectId(ProjectID);
            }
            else
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                ProjectID = Utility.GetGuid(ProjectName).ToString();
                return objMirenoDBCls.GetQuoteMappingByProjectId(ProjectID);
            }
        }

        /// <summary>
        /// Chooses the project key the same way as GetQuoteMappingByProjectId: ProjectID in new
        /// mode, the Guid of ProjectName in legacy mode.
        /// </summary>
        public bool IsProjectMappedQ(string ProjectID, string ProjectName)
        {
            if (NgEcatEnabled)
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                return objMirenoDBCls.IsProjectMappedQ(ProjectID);
            }
            else
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                ProjectID = Utility.GetGuid(ProjectName).ToString();
                return objMirenoDBCls.IsProjectMappedQ(ProjectID);
            }
        }

        /// <summary>
        /// Looks up by quote ID alone, so it behaves the same in both modes.
        /// </summary>
        public bool IsQuoteMappedQ(string HybrisQuoteId)
        {
            MirenoDBCls objMirenoDBCls = new MirenoDBCls();
            return objMirenoDBCls.IsQuoteMappedQ(HybrisQuoteId);
        }

        /// <summary>
        /// Removes the link for the quote and project key, with the project key chosen as in
        /// GetQuoteMappingByProjectId.
        /// </summary>
        public void RemoveQuoteMapping(string HybrisQuoteId, string ProjectID, string ProjectName)
        {
            if (NgEcatEnabled)
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                objMirenoDBCls.RemoveQuoteMapping(HybrisQuoteId, ProjectID);
            }
            else
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                ProjectID = Utility.GetGuid(ProjectName).ToString();
                objMirenoDBCls.RemoveQuoteMapping(HybrisQuoteId, ProjectID);
            }
        }

        /// <summary>
        /// Like the lookup and removal methods, legacy mode keys the row by the Guid made from the
        /// project name. The fifth argument is false for the new service and true for legacy.
        /// </summary>
        public void QuoteMappingUpdate(string HybrisProjectId, string HybrisQuoteId, string ProjectId,
            bool IsActive, string QuoteName, string ProjectName)
        {
            if (NgEcatEnabled)
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                objMirenoDBCls.QuoteMappingUpdate(HybrisProjectId, HybrisQuoteId, ProjectId, IsActive, false, QuoteName,
                    ProjectName);
            }
            else
            {
                MirenoDBCls objMirenoDBCls = new MirenoDBCls();
                ProjectId = Utility.GetGuid(ProjectName).ToString();
                objMirenoDBCls.QuoteMappingUpdate(HybrisProjectId, HybrisQuoteId, ProjectId, IsActive, true, QuoteName,
                    ProjectName);
            }
        }
    }
}
