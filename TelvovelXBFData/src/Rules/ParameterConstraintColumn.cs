/*
 * Describes one constraint column by a caption and a data type, both fixed at construction. Equals
 * compares by value: the same reference is equal at once, other types are not, and two columns are
 * equal when both captions match by string == and both data types are equal.
 */
using System;

namespace Telvovel.XBF.Rules
{
   public class ParameterConstraintColumn
   {
      private ParamDataType _dataType;
      /// <summary>
      /// Get the column's datatype.
      /// </summary>
      public ParamDataType DataType
      {
         get { return _dataType; }
      }

      private string _caption;
      /// <summary>
      /// Get the column's name.
      /// </summary>
      public string Caption
      {
         get { return _caption; }
      }

      //------------------------------------------------------------------------------
      #region Equality

      public override bool Equals(object obj)
      {
         if (Object.ReferenceEquals(this, obj))
         {
            return true;
         }

         // Null and unrelated types fail this check; subclass instances pass it and are compared
         // by the same two fields.
         if (!(obj is ParameterConstraintColumn))
         {
            return false;
         }

         ParameterConstraintColumn that = (obj as ParameterConstraintColumn);
         return Caption == that.Caption && DataType == that.DataType;
      } 
      #endregion

      //------------------------------------------------------------------------------
      #region constructor
      //------------------------------------------------------------------------------
      public ParameterConstraintColumn(string caption, ParamDataType dataType)
      {
         _caption = caption;
         _dataType = dataType;
      }
      #endregion Constructor
   }
}
