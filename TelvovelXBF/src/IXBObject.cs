/*
 * Disposable contract that also lets callers check whether an object is disposed or initialized
 * before using it.
 */
using System;

namespace Telvovel.XBF
{
    public interface IXBObject : IDisposable
    {
        #region Methods

        new void Dispose();

        #endregion Methods

        #region Properties

        bool IsDisposed
        {
            get;
        }

        bool IsInitialized
        {
            get;
        }

        #endregion Properties
    }
}
