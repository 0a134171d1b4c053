/*
 * Creates COM objects late-bound from a ProgID and calls a named method on them by reflection. The
 * overloads taking a ref string or up to three optional objects pack their arguments into an array
 * and hand it to the array overload. That overload checks the names, gets a new instance through
 * GetCOMInstance on every call and invokes the method with BindingFlags.InvokeMethod. Errors while
 * invoking are wrapped in COMInvokeMethodException, and errors resolving or creating the object
 * come out of GetCOMInstance as COMException.
 */
using System;
using System.Reflection;
using Telvovel.XBF.Exceptions;

namespace Telvovel.XBF
{
    public static class COMInterop
    {
        #region Methods

        public static object InvokeMethod(String progID, String methodName, ref String arg0)
        {
            // A null string is rejected here instead of being passed on as the single argument.
            if (arg0 == null)
            {
                throw new ArgumentNullException("arg0");
            }
            object[] args = { arg0 };  
            return InvokeMethod(progID, methodName, args);
        }

        public static object InvokeMethod(String progID, String methodName, object arg0 = null, object arg1 = null, object arg2= null)
        {
            // Null means the argument was not given, so arguments must be filled left to right
            // with no gaps, and a COM method cannot receive null through this overload.
            if (arg1 != null && arg0 == null)
            {
                throw new ArgumentException("ExecuteMethod arg0 can not be null if arg1 is specified.", "arg0");
            }

            if (arg2 != null)
            {
                if (arg0 == null)
                {
                    throw new ArgumentException("ExecuteMethod arg0 can not be null if arg2 is specified.", "arg0");
                }

                if (arg1 == null)
                {
                    throw new ArgumentException("ExecuteMethod arg1 can not be null if arg2 is specified.", "arg1");
                }
            }

            // Because of the checks above, the count also marks the last filled slot: with arg0
            // and arg1 set it is 2, and the array has exactly indexes 0 and 1.
            int numberOfArgs = 0;
            if (arg0 != null) numberOfArgs++;
            if (arg1 != null) numberOfArgs++;
            if (arg2 != null) numberOfArgs++;
            object[] args = new object[numberOfArgs];

            if (arg0 != null) args[0] = arg0;
            if (arg1 != null) args[1] = arg1;
            if (arg2 != null) args[2] = arg2;

            return InvokeMethod(progID, methodName, args);
        }

        public static object InvokeMethod(String progID, String methodName, object[] args = null)
        {
            if (String.IsNullOrEmpty(progID))
            {
                throw new ArgumentNullException("progID");
            }

            if (String.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }

            // Creation sits outside the try, so its errors are not wrapped as invoke errors.
            object com = GetCOMInstance(progID);
            Type type = com.GetType();
            object result = null;

            try
            {
                result = type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, com, args);
            }
            catch (Exception ex)
            {
                throw new COMInvokeMethodException(String.Format("Error invoking {0}.{1}. \n{2}", progID, methodName, ex.Message), ex);
            }
            return result;
        }

        public static object GetCOMInstance(String progID)
        {
            if (String.IsNullOrEmpty(progID))
            {
                throw new ArgumentNullException("progID");
            }

            // This returns null instead of throwing when the ProgID is not registered, hence the
            // explicit check.
            Type type = Type.GetTypeFromProgID(progID);
            if (type == null)
            {
                throw new COMException(String.Format("Unable to get type for ProgID '{0}'", progID));
            }

            object com = null;

            try
            {
                com = Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                throw new COMException(String.Format("Error creating instance of {0}.", type.Name), ex);
            }
            return com;
        }

        #endregion Methods
    }
}
