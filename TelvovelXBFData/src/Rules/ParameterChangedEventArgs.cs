using System;

namespace Telvovel.XBF.Rules
{
   public class ParameterChangedEventArgs : EventArgs
   {
      private string _parameterFullName;
      /// <summary>
      /// Get the name of the parameter whose value has changed.
      /// </summary>
      public string ParameterFullName
      {
         get { return _parameterFullName; }
      }
      /// <summary>
      /// Construct a new ParameterChangedEventArgs instance.
      /// </summary>
      public ParameterChangedEventArgs(string parameterFullName)
      {
         // An empty name is rejected as well as null.
         if (String.IsNullOrEmpty(parameterFullName))
         {
            throw new ArgumentNullException("parameterFullName");
         }
         _parameterFullName = parameterFullName;
      }
   }
}
