/*
 * Turns a tag's rules data into an SAP configuration XML document. It finds the tag's builder in
 * the repository by ProdName, reads the KMAT value from the parameter that builder names, and
 * picks the GUI control mappings that apply to that KMAT. It then emits one CSTIC per mapping with
 * the current parameter value. Any missing or unsupported input throws an exception instead of
 * returning partial output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telvovel.XBF.Xml;
using Telvovel.XBF.Settings;

namespace Telvovel.XBF.Data
{
    internal class SAPXmlRenderer
    {
        /// <summary>
        /// Static and stateless: each call rebuilds the whole document from the given DOM and the
        /// shared Repository.Instance.
        /// </summary>
        public static XElement Render(TagXBDom tagDOM)
        {
            string prodName = tagDOM.TagElement.GetElementValueAsString("ProdName");

            // ProdName is the key for the builder lookup, so an empty value stops rendering here.
            if (prodName.Length == 0)
                throw new ElementNotFoundTagException("ProdName");

            BuilderInfo builderInfo = Repository.Instance.Info.Builders[prodName];
            if (builderInfo == null)
                throw new ConfigurationFileException("Repository.xml", string.Format("Information for Builder '{0}' could not be found in {1}", prodName, "Repository.xml"));

            if (!builderInfo.GeneratesSAPData)
                throw new SAPXmlTagException(string.Format("Builder '{0}' does not support SAP XML generation.", prodName));


            // The builder's info supplies the name of the KMAT parameter, which is why this error
            // names the prodName + "GUI.xml" file.
            string skmatParameterFullName = builderInfo.SAPKmatParameterFullName;
            if (string.IsNullOrEmpty(skmatParameterFullName))
                throw new ConfigurationFileException((prodName + "GUI.xml"), string.Format("Unable to determine parameter holding SAP Kmat from {0}", (prodName + "GUI.xml")));


            XElement kmatParam = tagDOM.GetElementRulesParam(skmatParameterFullName);
            if (kmatParam == null)
                throw new ElementNotFoundTagException(skmatParameterFullName, string.Format("KMat Parameter {0} not found.", skmatParameterFullName));


            // A KMAT parameter with no Value attribute leaves kmat empty instead of failing. The
            // empty kmat is still used as OBJ_KEY and in the Models filter.
            XAttribute kmatParamValue = kmatParam.Attribute("Value");
            string kmat = "";
            if (kmatParamValue != null)
                kmat = kmatParamValue.Value;


            char[] delimiters = { ',' };
            // Selects Control elements of the form named CTLCONFIGURE (compared upper-cased) that
            // have both SapName and FullName. A control applies when it has no Models attribute,
            // when Models is ALL or SPECIAL, or when one comma-separated entry equals kmat
            // ignoring case. For example, Models="K1,k2" with kmat K2 matches, but "K1, K2" does
            // not, because entries are compared as split, without trimming.
            var charMappings = from c in builderInfo.GUIElement.DescendantsAndSelf("Forms").Elements("Form").Where(f => f.Attribute("Name") != null && f.Attribute("Name").Value.ToUpper() == "CTLCONFIGURE").Elements("Control")
                               where (c.Attribute("SapName") != null && c.Attribute("FullName") != null) &&
                               (c.Attribute("Models") == null ||
                                c.Attribute("Models") != null &&
                                 (c.Attribute("Models").Value.ToUpper() == "ALL" ||
                                    c.Attribute("Models").Value.ToUpper() == "SPECIAL" ||
                                    c.Attribute("Models").Value.Split(delimiters).Any(model => model.ToUpper() == kmat.ToUpper())
                               ))
                               select new
                                {
                                    ParamFullName = c.Attribute("FullName").Value,
                                    SapName = c.Attribute("SapName").Value,
                                };


            // The query is deferred and runs inside this loop, so mappings are read in document
            // order and the first unresolved parameter ends the whole render.
            List<XElement> cstics = new List<XElement>();
            foreach (var mapping in charMappings)
            {
                XElement csticParam = tagDOM.GetElementRulesParam(mapping.ParamFullName);
                // A mapped FullName with no matching rules parameter throws, naming the parameter,
                // the SAP characteristic and the model, instead of skipping that characteristic.
                if (csticParam == null)
                    throw new ElementNotFoundTagException("Element",
                        string.Format("Mapping for '{0}' to SAP Characteristic '{1}' for Model '{2}' is incorrect.", mapping.ParamFullName, mapping.SapName, kmat));


                // A parameter with no Value still produces a CSTIC, with an empty VALUE.
                string value = "";
                if (csticParam.Attribute("Value") != null)
                    value = csticParam.Attribute("Value").Value;


                XElement cstic = new XElement("CSTIC",
                                        new XAttribute("CHARC", mapping.SapName),
                                        new XAttribute("VALUE", value));

                cstics.Add(cstic);
            }


            // Fixed header attributes wrap a single INST whose OBJ_KEY holds kmat; CSTICS is empty
            // when no controls matched.
            XElement doc =
                new XElement("SapData",
                    new XElement("CONFIGURATION",
                    new XAttribute("CFGINFO", ""),
                    new XAttribute("CLIENT", "100"),
                    new XAttribute("COMPLETE", "T"),
                    new XAttribute("CONSISTENT", "T"),
                    new XAttribute("KBBUILD", ""),
                    new XAttribute("KBNAME", ""),
                    new XAttribute("KBPROFILE", ""),
                    new XAttribute("KBVERSION", ""),
                    new XAttribute("LANGUAGE", "E"),
                    new XAttribute("LANGUAGE_ISO", "EN"),
                    new XAttribute("NAME", " "),
                    new XAttribute("ROOT_NR", "1"),
                    new XAttribute("SCEVERSION", "4.0 SP12"),
                        new XElement("INST",
							new XAttribute("AUTHOR", "5"),
							new XAttribute("CLASS_TYPE", "300"),	
                            new XAttribute("COMPLETE", "T"),
                            new XAttribute("CONSISTENT", "T"),
                            new XAttribute("NR", "1"),
                            new XAttribute("OBJ_KEY", kmat),
                            new XAttribute("OBJ_TXT", ""),
                            new XAttribute("OBJ_TYPE", "MARA"),
                            new XAttribute("QTY", "1.0"),
                            new XAttribute("UNIT", "EA"),
                            new XElement("CSTICS",
                                cstics)
                        )
                    )
                );


            return doc;
        }
    }
}
