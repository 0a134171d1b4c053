/*
 * Builds the XML command strings sent to the legacy catalog service by filling fixed templates
 * with String.Format. Caller-supplied text values pass through SecurityElement.Escape, but tag XML
 * fragments are inserted as given. GetTagsImportChild builds one such fragment per tag for
 * GetTagsImport.
 */
using System;
using System.Security;

namespace MIRENO.Data
{
    internal static class LegacyCommand
    {
        /// <summary>
        /// Has no placeholders; the spaces inside NAME are part of the text sent.
        /// </summary>
        private static string getProjectList = "<COMMAND " + "><NAME> " + "getProjectList" + " </NAME></COMMAND>";

        private static string getProjectProperties = @"<COMMAND>
          <NAME>getProjectProperties</NAME>
          <PARAMETER>
          <NAME>projectName</NAME>
          <VALUE>{0}</VALUE>
          </PARAMETER>
          </COMMAND>";

        private static string getTagList = @"<COMMAND>
          <NAME>getTagList</NAME>
          <PARAMETER>
          <NAME>projectName</NAME>
          <VALUE>{0}</VALUE>
          </PARAMETER>
          </COMMAND>";

        /// <summary>
        /// Takes four placeholders in order: project name, tag name, PDSG and data type.
        /// </summary>
        private static string getTags = @"<COMMAND>
   <NAME>getTags</NAME>
   <PARAMETER><NAME>projectName</NAME><VALUE>{0}</VALUE></PARAMETER>
   <PARAMETER>
    <NAME>data</NAME>
    <VALUE>
     <TAG>
     <NAME>{1}</NAME>
     <PDSG>{2}</PDSG>
     <DATATYPE>{3}</DATATYPE>
     </TAG>
    </VALUE>
   </PARAMETER>
   </COMMAND>";

        private static string TagsImport = @"<COMMAND>
  <NAME>getTagsImport</NAME>
  <PARAMETER>
    <NAME>projectName</NAME>
    <VALUE>{0}</VALUE>
  </PARAMETER>
  <PARAMETER>
    <NAME>data</NAME>
    <VALUE>{1}</VALUE>
  </PARAMETER>
</COMMAND>
";

        private static string TagsImportChild = @"<TAG>
        <ID>{0}</ID> 
        <NAME>{1}</NAME>
        <PDSG>{2}</PDSG>   
      </TAG>";

        /// <summary>
        /// Uses a PARAMETERS wrapper and the command name getHybrisXMLNoUI; {1} takes a prebuilt
        /// block of tag elements.
        /// </summary>
        private static string getHybrisXML = @"
  <COMMAND>
   <NAME>getHybrisXMLNoUI</NAME>
   <PARAMETERS>
      <PARAMETER>
         <UserSelectionTransfer>
            <ProjectName>{0}</ProjectName>
            <Tags>
              {1}
            </Tags>
         </UserSelectionTransfer>
      </PARAMETER>
   </PARAMETERS>
</COMMAND>";


        internal static string GetProjectList()
        {
            return getProjectList;
        }

        internal static string GetProjectProperties(string projectName)
        {
            // Escaping turns, for example, "A&B" into "A&amp;B", so the command stays well-formed
            // XML.
            return String.Format(getProjectProperties, SecurityElement.Escape(projectName));

        }
        internal static string GetTagList(string projectName)
        {
            return String.Format(getTagList, SecurityElement.Escape(projectName));
        }

        internal static string GetTags(string projectName, string TagName, string PDSG, string DataType)
        {
            return String.Format(getTags, SecurityElement.Escape(projectName), SecurityElement.Escape(TagName), SecurityElement.Escape(PDSG), SecurityElement.Escape(DataType));
        }





        internal static string GetTagsImport(string projectName, string tagsxml)
        {
            // tagsxml is inserted unescaped and must already be well-formed, such as the
            // concatenated output of GetTagsImportChild.
            return String.Format(TagsImport, SecurityElement.Escape(projectName), tagsxml);
        }

        internal static string GetTagsImportChild(string id,string name, string pdsg)
        {
            return String.Format(TagsImportChild, SecurityElement.Escape(id), SecurityElement.Escape(name), SecurityElement.Escape(pdsg));
        }

        internal static string GetHybrisXML(string projectName, string tagsxml)
        {
            // As with GetTagsImport, only the project name is escaped and tagsxml goes in
            // verbatim.
            return String.Format(getHybrisXML, SecurityElement.Escape(projectName), tagsxml);
        }

    }
}
