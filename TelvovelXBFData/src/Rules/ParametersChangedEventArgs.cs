using System;
using System.Linq;
using System.Collections.Generic;

namespace Telvovel.XBF.Rules
{
   public class ParametersChangedEventArgs : EventArgs
   {
      private string[] _parameterFullNames;
      /// <summary>
      /// Get the names of the parameters whose value has changed.
      /// </summary>
      public string[] ParameterFullNames
      {
         get { return _parameterFullNames; }
      }

      /// <summary>
      /// Construct a new ParametersChangedEventArgs instance.
      /// </summary>
      public ParametersChangedEventArgs(string parameterFullName)
      {
         if (String.IsNullOrEmpty(parameterFullName))
         {
            throw new ArgumentNullException("parameterFullName");
         }
         // A single name is wrapped in a one-element array, so callers always read an array.
         _parameterFullNames = new string[] { parameterFullName };
      }
      /// <summary>
      /// Construct a new ParametersChangedEventArgs instance.
      /// </summary>
      public ParametersChangedEventArgs(IEnumerable<string> parameterFullNames)
      {
         // The exception names "parameters" rather than the constructor argument.
         if (parameterFullNames == null)
         {
            throw new ArgumentNullException("parameters");
         }
         // it would be too expensive to ensure we always have a unique list of parameters,
         // so we don't even try
         _parameterFullNames = parameterFullNames.ToArray();
      }
   }
}
