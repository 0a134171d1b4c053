/*
 * Exposes the IService project, tag and quote operations by handing each call to one
 * ProjectService created in the constructor and kept for the instance's life. Every method follows
 * the same pattern. It forwards the arguments unchanged and returns the result. A MIRENOException
 * passes through, and any other exception becomes a MIRENOException, so callers see one exception
 * type. The methods share no other state and need no call order beyond construction.
 */
using MIRENO.BusinessLogic;
using MIRENO.Model;
using MIRENO.Model.UI;
using Mireno.Common;


using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MIRENO
{
    public class Service : IService
    {
        /// <summary>
        /// Set by whichever constructor runs and used by every method; nothing in this class
        /// replaces it afterwards.
        /// </summary>
        ProjectService projectService;
        public Service()
        {
            projectService = new ProjectService();
        }

        /// <summary>
        /// The flag goes straight to ProjectService, which decides what it changes; the
        /// parameterless constructor leaves that choice to ProjectService's own default.
        /// </summary>
        public Service(bool IsNgEcat)
        {
            projectService = new ProjectService(IsNgEcat);
        }

        public TagEntityList GetTags(string projectName, string projectId)
        {
            try
            {
                return projectService.GetTags(projectName, projectId);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Only the outer message is kept here, unlike most methods below, which prefer the
                // inner exception's full text.
                throw new MIRENOException(ex.Message);
            }
        }

        /// <summary>
        /// The ref flag is handed through, so any value ProjectService writes to it reaches the
        /// caller's variable directly. If an exception follows, whatever was written before it
        /// stays in that variable.
        /// </summary>
        public TagEntityList GetTags(string projectName, string projectId, ref bool IsXrProject)
        {
            try
            {
                return projectService.GetTags(projectName, projectId, ref IsXrProject);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new MIRENOException(ex.Message);
            }
        }

        public Mireno.Common.HybrisEntity GetHybrisXmlByTags(string projectName, List<TagEntity> tags, string sHybrisProjectId, string sHybrisQuoteId)
        {
            try
            {
                return projectService.GetHybrisXmlByTags(projectName, tags, sHybrisProjectId, sHybrisQuoteId);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // When the exception wraps another, the inner one's ToString is used, so the
                // message carries that exception's type, message and stack text instead of the
                // outer message; otherwise the outer message is used.
                throw new MIRENOException(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }

        }

        public Mireno.Common.QuoteMapper GetQuoteMappingByProjectId(string ProjectID, string ProjectName)
        {
            try
            {
                return projectService.GetQuoteMappingByProjectId(ProjectID, ProjectName);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new MIRENOException(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }
        }

        public bool IsProjectMappedQ(string ProjectID, string ProjectName)
        {
            try
            {
                return projectService.IsProjectMappedQ(ProjectID, ProjectName);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new MIRENOException(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }
        }

        public bool IsQuoteMappedQ(string HybrisQuoteId)
        {
            try
            {
                return projectService.IsQuoteMappedQ(HybrisQuoteId);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new MIRENOException(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }
        }

        /// <summary>
        /// With no return value, the caller learns of a failure only through the MIRENOException this
        /// method raises.
        /// </summary>
        public void RemoveQuoteMapping(string HybrisQuoteId, string ProjectID, string ProjectName)
        {
            try
            {
                projectService.RemoveQuoteMapping(HybrisQuoteId, ProjectID, ProjectName);
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new MIRENOException(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }
        }

        public void QuoteMappingUpdate(string HybrisProjectId, string HybrisQuoteId, string ProjectId, bool IsActive, string QuoteName, string ProjectName)
        {
            try
            {
                // Five of the six arguments are strings, so a reordering here would still compile;
                // keep the order matching ProjectService.QuoteMappingUpdate.
                projectService.QuoteMappingUpdate( HybrisProjectId,  HybrisQuoteId,  ProjectId,  IsActive, QuoteName, ProjectName); 
            }
            catch (MIRENOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new MIRENOException(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }
        }
    }
}
