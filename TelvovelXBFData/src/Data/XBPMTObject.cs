/*
 * Defines an abstract persisted object that sequences steps its subclasses supply and raises an
 * event after each finished cycle, plus the event-argument classes and a helper that shows error
 * messages. Subclasses own the DOM, the identity members and the three internal steps. The base
 * class only orders those steps and keeps a dirty flag. Save runs UpdateDOM, then SaveToMIRENO,
 * and only on success runs Clean, UpdateFramework and the Saved event. Update runs the same steps
 * without the MIRENO call or Clean.
 */
using System;
using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Data
{
    /// <summary>
    /// Base of the project and tag objects: dirty state and the Retrieve / Save / Update cycle.
    /// Save writes the DOM, hands it to MIRENO and, on success, cleans and updates the framework.
    /// </summary>
    public abstract class XBPMTObject : XBObject, IXBPMTObject
    {
        /// <summary>
        /// This class only ever clears the flag, through Clean. Any true value has to come from a
        /// derived class.
        /// </summary>
        protected bool _isDirty;

        public abstract XBDom DOM { get; }
        public abstract int ID { get; }
        public abstract bool IsPopulated { get; }
        public abstract string Key { get; }
        public abstract DateTime LastModified { get; protected set; }
        public abstract string Name { get; set; }
        public abstract XBFrameworkProxy XBFProxy { get; }

        /// <summary>
        /// Virtual, so a derived class can report dirtiness from more than the field.
        /// </summary>
        public virtual bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Save calls this only after SaveToMIRENO returns true, so a failed save leaves the flag
        /// as it was.
        /// </summary>
        internal virtual void Clean()
        {
            _isDirty = false;
        }

        internal abstract bool SaveToMIRENO();
        internal abstract void UpdateDOM();
        internal abstract void UpdateFramework();

        /// <summary>
        /// The base does nothing but raise Retrieved. An override that loads data keeps the event
        /// by calling base.Retrieve() after loading.
        /// </summary>
        public virtual void Retrieve()
        {
            OnRetrieved(new MIRENOObjectRetrievedEventArgs(this));
        }

        public void Save()
        {
            // Refreshes the DOM before SaveToMIRENO runs. Reversing the two calls would send
            // whatever the DOM held before this call.
            UpdateDOM();
            // A false result returns silently with no event. An exception from SaveToMIRENO
            // propagates and also skips every later step.
            if (SaveToMIRENO())
            {
                // Cleared before UpdateFramework and the event, so Saved handlers already see
                // IsDirty as false.
                Clean();
                UpdateFramework();
                OnSaved(new MIRENOObjectSavedEventArgs(this));
            }
        }

        /// <summary>
        /// Like Save without the MIRENO step or Clean. The dirty flag keeps whatever value it had.
        /// </summary>
        public void Update()
        {
            UpdateDOM();
            UpdateFramework();
            OnUpdated(new MIRENOObjectUpdatedEventArgs(this));
        }

        public event EventHandler<MIRENOObjectRetrievedEventArgs> Retrieved;
        public event EventHandler<MIRENOObjectSavedEventArgs> Saved;
        public event EventHandler<MIRENOObjectUpdatedEventArgs> Updated;

        /// <summary>
        /// Raises the event with this object as sender. With no subscribers the null check skips
        /// the call.
        /// </summary>
        protected void OnRetrieved(MIRENOObjectRetrievedEventArgs e)
        {
            if (Retrieved != null) Retrieved(this, e);
        }

        protected void OnSaved(MIRENOObjectSavedEventArgs e)
        {
            if (Saved != null) Saved(this, e);
        }

        protected void OnUpdated(MIRENOObjectUpdatedEventArgs e)
        {
            if (Updated != null) Updated(this, e);
        }
    }

    /// <summary>
    /// The Retrieved, Saved and Updated subclasses add no members and differ only in type.
    /// </summary>
    public class MIRENOObjectEventArgs : EventArgs
    {
        public MIRENOObjectEventArgs(IXBPMTObject obj)
        {
            Object = obj;
        }

        public IXBPMTObject Object { get; private set; }
    }

    public class MIRENOObjectRetrievedEventArgs : MIRENOObjectEventArgs
    {
        public MIRENOObjectRetrievedEventArgs(IXBPMTObject obj) : base(obj) { }
    }

    public class MIRENOObjectSavedEventArgs : MIRENOObjectEventArgs
    {
        public MIRENOObjectSavedEventArgs(IXBPMTObject obj) : base(obj) { }
    }

    public class MIRENOObjectUpdatedEventArgs : MIRENOObjectEventArgs
    {
        public MIRENOObjectUpdatedEventArgs(IXBPMTObject obj) : base(obj) { }
    }

    public class TagEventArgs : EventArgs
    {
        public TagEventArgs(ITag tag)
        {
            Tag = tag;
        }

        public ITag Tag { get; private set; }
    }

    /// <summary>
    /// Shows errors to the user.
    /// </summary>
    internal static class Error
    {
        /// <summary>
        /// Shows a fixed generic text with an empty caption.
        /// </summary>
        public static void ShowMessage()
        {
            ShowMessage("An unexpected error occurred.", string.Empty);
        }

        /// <summary>
        /// Shows only ex.Message, with no stack trace or inner exceptions. A null ex throws
        /// NullReferenceException.
        /// </summary>
        public static void ShowMessage(Exception ex, string caption = "")
        {
            ShowMessage(ex.Message, caption);
        }

        /// <summary>
        /// Shows a Windows Forms message box with an OK button and no owner, which blocks the
        /// calling thread until it is dismissed.
        /// </summary>
        public static void ShowMessage(string message, string caption = "")
        {
            System.Windows.Forms.MessageBox.Show(message, caption);
        }
    }
}
