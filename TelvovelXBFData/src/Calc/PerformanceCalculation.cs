/*
 * Runs a performance calculation by late-binding a named method on the calculation object and
 * passing it the tag as XML text. The callee's return value is read as a Boolean. On true, the
 * text left in the argument slot is parsed as an updated tag, and its Calculations block is merged
 * into the caller's tag. The block is looked up first under Product and then under
 * Product/Persisted. Whichever path matched also decides where the block goes in the original tag.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Telvovel.XBF.Xml;
using System.Xml.XPath;

namespace Telvovel.XBF.Calc
{
    internal class PerformanceCalculation : Calculation
    {
        public PerformanceCalculation(String pdsg, String progID, String methodName)
            : base(pdsg, CalculationType.Performance, progID, methodName)
        {
        }

        public override bool Execute(XElement tag)
        {
            base.Execute(tag);

            // convert the XElement to a String to allow the call be made.
            String tagString = tag.ToString();

            // This is a one-element array so the invoked method can write a changed tag back into
            // args[0], which is read after the call.
            Object[] args = new Object[] { tagString };

            // Marks the only argument as passed by reference, so a late-bound callee can hand the
            // rewritten XML back through args.
            ParameterModifier mods = new ParameterModifier(1);
            mods[0] = true;
            ParameterModifier[] modifiers = new ParameterModifier[] { mods };

            String result = _calc.GetType().InvokeMember(this.MethodName, BindingFlags.InvokeMethod, null, _calc, args, modifiers, null, null).ToString();

            // Convert.ToBoolean on a string accepts only "true" or "false" in any case and throws
            // FormatException on other text. A false result skips the merge entirely.
            bool retVal = Convert.ToBoolean(result);
            if (retVal == true)
            {
                XElement recalcTag = XElement.Parse(args[0].ToString());
                if (recalcTag == null)
                    return false;

                String newCalcsXpath = "./TAG/L3Rules/Project/Application/System/Product/Calculations";
                String ourCalcsXpath = "./TAG/L3Rules/Project/Application/System/Product";

                // Example: if the returned tag holds Product/Calculations, ourCalcsXpath stays at
                // Product. If it holds only Product/Persisted/Calculations, both paths move down
                // to Persisted. If it holds neither, nothing is merged and false is returned.
                XElement newCalcsElement = recalcTag.XPathSelectElement(newCalcsXpath);
                if (newCalcsElement == null)
                {
                    newCalcsXpath = "./TAG/L3Rules/Project/Application/System/Product/Persisted/Calculations";
                    ourCalcsXpath = "./TAG/L3Rules/Project/Application/System/Product/Persisted";
                    newCalcsElement = recalcTag.XPathSelectElement(newCalcsXpath);
                    if (newCalcsElement == null)
                        return false;
                }

                // If an existing Calculations element is present replace it otherwise add the new element.
                XElement existingCalcsElement = tag.XPathSelectElement(newCalcsXpath);
                // The original tag is searched with the path that matched in the returned tag, so
                // a Persisted result only replaces a Persisted block.
                if (existingCalcsElement != null)
                {
                    existingCalcsElement.ReplaceWith(newCalcsElement);
                }
                else
                {
                    XElement evalParent = tag.XPathSelectElement(ourCalcsXpath);
                    if (evalParent != null)
                    {
                        evalParent.Add(newCalcsElement);
                    }
                    else
                    {
                        // A block missing from the returned tag yields false, but a missing parent
                        // in the original tag throws instead.
                        throw new ElementNotFoundTagException(ourCalcsXpath);
                    }
                }
                return true;
            }
            else
                return false;
        }
    }
}
