namespace Telvovel.XBF.Data
{
	using System;
	using Telvovel.XBF.Xml;

    /// <summary>
    /// Provides the interface for the XBPMT objects.
    /// </summary>
    public interface IXBPMTObject : IXBObject, IDisposable, IKeyable
    {
        /// <summary>
        /// Gets an instance of the DOM object.
        /// </summary>
        XBDom DOM { get; }

        /// <summary>
        /// Gets or sets the ID of the XBPMT object.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Gets or sets whether or not the XBPMT object has been populated.
        /// </summary>
        bool IsPopulated { get; }

        /// <summary>
        /// Gets the last time the XBPMT object was modified.
        /// </summary>
        DateTime LastModified { get; }

        /// <summary>
        /// Gets or sets whether or not the object's state is dirty.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Gets or sets the Name of the XBPMT object.
        /// </summary>
        string Name { get; set; }
        
        /// <summary>
        /// ID, IsPopulated, IsDirty and LastModified have only getters here, so Name is the only
        /// settable member.
        /// </summary>
        XBFrameworkProxy XBFProxy { get; }

        /// <summary>
        /// Retrieve, Save and Update pair by name with the Retrieved, Saved and Updated events
        /// declared below.
        /// </summary>
        void Retrieve();
        void Save();
        void Update();

        /// <summary>
        /// Occurs when the object is retrieved from the DDA.
        /// </summary>
        event EventHandler<MIRENOObjectRetrievedEventArgs> Retrieved;

        /// <summary>
        /// Occurs when the object is saved to the DDA.
        /// </summary>
        event EventHandler<MIRENOObjectSavedEventArgs> Saved;

        /// <summary>
        /// Occurs when the object is updated.
        /// </summary>
        event EventHandler<MIRENOObjectUpdatedEventArgs> Updated;
    }
}
