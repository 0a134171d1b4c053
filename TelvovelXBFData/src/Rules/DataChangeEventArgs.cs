using System;

namespace Telvovel.XBF.Rules
{
   public class DataChangeEventArgs : EventArgs
   {
      private int _parameterID;
      /// <summary>
      /// Get the ID of the parameter whose value has changed.
      /// </summary>
      public int ParameterID
      {
         get { return _parameterID; }
      }
      /// <summary>
      /// Construct a new DataChangeEventArgs instance.
      /// </summary>
      public DataChangeEventArgs(int parameterID)
      {
         // Only positive IDs are accepted; zero or a negative value is out of range.
         if (parameterID <= 0)
         {
            throw new ArgumentOutOfRangeException("parameterID");
         }
         _parameterID = parameterID;
      }
   }
}
