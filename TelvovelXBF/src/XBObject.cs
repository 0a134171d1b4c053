using System;

namespace Telvovel.XBF
{
  /// <summary>
  /// This is a base of all XBF objects.
  /// </summary>
  public abstract class XBObject : IXBObject
  {
    private bool _isDisposed = false;

    /// <summary>
    /// Return true if dispose was called.
    /// </summary>
    public bool IsDisposed
    {
      get { return _isDisposed; }
    }

    /// <summary>
    /// Return true if all initialization was completed.
    /// </summary>
    public virtual bool IsInitialized
    {
      // A disposed object always reports not initialized; overrides may add further conditions.
      get { return ! IsDisposed; }
    }

    #region Constructor/Destructor/IDisposable
    /// <summary>
    /// Destructor. Disposes the object.
    /// </summary>
    ~XBObject()
    {
      Dispose( false ); // call dispose from finalizer thread
    }

    /// <summary>
    /// Disposes the object. 
    /// </summary>
    public void Dispose()
    {
      // The Dispose-Method is called directly, not from the GC. 
      Dispose( true ); // call dispose from the user code
      // The finalizer is skipped after an explicit Dispose, so Dispose(false) does not run a
      // second time.
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Derived class must override this method if there is some Disposing job.
    /// </summary>
    /// <param name="disposing">True if this method is called by Dispose() method. False if this method is called by destractor.</param>
    protected virtual void Dispose( bool disposing )
    {
      // This check would belong to *every single* dispose-method
      // as we need it in *every* derived class:
      if( ! _isDisposed )
      {
        try
        {
        }
        finally
        {
          // Set in finally so the object counts as disposed even if cleanup in the try block
          // throws; later calls then skip the body.
          _isDisposed = true;
        }
      }
    }
    #endregion
  }
}
