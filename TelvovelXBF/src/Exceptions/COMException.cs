using System;

namespace Telvovel.XBF.Exceptions
{
  /// <summary>
  /// This class and its derived class represent errors raised while working with COM components.
  /// </summary>
  public class COMException : System.ApplicationException
  {
    /// <summary>
    /// Shares its name with the interop COMException; qualify it where both namespaces are
    /// imported.
    /// </summary>
    public COMException()
    { }

    public COMException( string message )
      : base( message )
    { }

    public COMException( string message, System.Exception innerException )
      : base( message, innerException )
    {
    }
  }

  /// <summary>
  /// Handlers that catch COMException also catch this type.
  /// </summary>
  public class COMInvokeMethodException : COMException
  {
    public COMInvokeMethodException()
    { }

    public COMInvokeMethodException( string message )
      : base( message )
    { }

    public COMInvokeMethodException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
  }
}
