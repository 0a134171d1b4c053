using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;
using Telvovel.XBF.Xml;
using System.Reflection;
using System.Windows.Forms;

namespace Telvovel.XBF.Calc
{
	/// <summary>
	/// Provides a way to call a MeasurementConversion function and return the converted value.
	/// </summary>
	internal class InlineCalculation : Calculation
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the InlineCalculation class.
		/// </summary>
		public InlineCalculation (string pdsg, string progID, string methodName)
			: base(pdsg, CalculationType.Inline, progID, methodName)
		{
		}

		#endregion Constructor

		#region Calculation Performing Calls

		/// <summary>
		/// Convenience overload that discards any parameter updates and never shows a message box.
		/// </summary>
		public override bool Execute (XElement tag)
		{
			IEnumerable<KeyValuePair<string, object>> parameterUpdates = null;
			bool showMessages = false;
			return Execute(tag, ref parameterUpdates, showMessages);
		}

		/// <summary>
		/// parameterUpdates is assigned only on success and is otherwise left as passed.
		/// showMessages goes to the COM method as bDisplayError and also decides whether a returned
		/// error message is shown here.
		/// </summary>
		internal bool Execute (XElement tag, ref IEnumerable<KeyValuePair<string, object>> parameterUpdates, bool showMessages = false)
		{
			base.Execute(tag);

			string errMsg = "";
			string outputXMLResultStr = "";

			// build object params: string tagXML, string outputXMLResult, bool bDisplayError, string errorMessage
			object[] oParams = new object[] {
				tag.ToString(),							// tagXML
				outputXMLResultStr,						// outputXMLResult
				showMessages,							// bDisplayError
				errMsg													// errorMessage
			};

			// Slots 0, 1 and 3 are passed by reference so the COM method can write back into
			// oParams. Slot 2 (bDisplayError) is passed by value.
			ParameterModifier pMod = new ParameterModifier(4);
			pMod[0] = true;
			pMod[1] = true;
			pMod[3] = true;

			// The result is turned into text and then parsed, so anything other than "True" or
			// "False" makes Convert.ToBoolean throw a FormatException.
			string strRes = _calc.GetType().InvokeMember(MethodName, BindingFlags.InvokeMethod, null, _calc, oParams, new ParameterModifier[] { pMod }, null, null).ToString();
			bool boolRes = Convert.ToBoolean(strRes);
			// The output values are read back from the array slots, not from the local strings.
			errMsg = Convert.ToString(oParams[3]);

			// WR #29812: If successful return true
			if (boolRes)
			{
				// Get the element that holds the param values that are updated from the rules call
				XElement root = XElement.Parse(oParams[1].ToString());
				if (root == null)
					return false;

				// Extract the parameter values that are updated from the rules call
				parameterUpdates = from pv in root.Elements("ParamValue")
								   where pv.Attribute("FullName") != null &&
										 pv.Attribute("Value") != null
								   select new KeyValuePair<string, object>(pv.Attribute("FullName").Value, pv.Attribute("Value").Value);

				// parameterUpdates is a deferred query over root, so it is evaluated only when the
				// caller enumerates it. ParamValue elements without FullName or Value are skipped.
				return true;
			}

			// Else return the error message
			else if (errMsg.Length > 0)
			{
				if (showMessages)
				{
					MessageBox.Show(errMsg, "Inline Calculations Failed");
				}
			}

			// Failure returns false whether or not an error message came back.
			return false;
		}

		#endregion Calculation Performing Calls
	}
}
