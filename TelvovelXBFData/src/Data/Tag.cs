/*
 * Wraps a tag XML element in a TagXBDom and reads the tag's ID, name, PDSG, last-modified time and
 * version from it lazily, caching each in a field on first read. Each lazy getter throws
 * InvalidOperationException while the DOM is not loaded. Refresh reloads the DOM but leaves the
 * cached fields as they were, so values already read are not re-read. Key and SessionID are
 * composed from PDSG, ID and the project ID. StubTag reads its identity from differently named
 * elements and turns the save and update hooks into no-ops.
 */
using System;
using System.Xml.Linq;
using Telvovel.XBF.Xml;

namespace Telvovel.XBF.Data
{
  public abstract class Tag: XBPMTObject, ITag
  {
    protected TagXBDom _tagDOM; 
    protected IProject _project;

    /// <summary>
    /// Zero, an empty string and DateTime.MinValue mean "not read yet". A tag whose real value
    /// equals one of these is read from the DOM again on every access.
    /// </summary>
    protected int _id= 0;
    protected string _name = "";
    protected DateTime _lastModified = DateTime.MinValue;
    protected string _pdsg = "";
    protected string _version = "";

    #region Constructors/Destructors

    /// <summary>
    /// Refresh is virtual and called from the constructor, so a subclass override runs before the
    /// subclass constructor body has executed.
    /// </summary>
    public Tag(IProject project, XElement tagElement)
    {
      if (project == null)
        throw new ArgumentNullException("project");

      _project = project;
      _tagDOM = new TagXBDom(tagElement);
      Refresh(tagElement);
    }

    /// <summary>
    /// The DOM is disposed only on an explicit dispose, but both references are cleared on either
    /// path. After disposal, any getter that still has to read the DOM fails.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (IsDisposed == false)
      {
        try
        {
          if (disposing)
          {
            // dependent resources
            _tagDOM.Dispose();
          }

          _tagDOM = null;
          _project = null;
        }
        finally
        {
          // NOTE: call dispose on base class
          base.Dispose(disposing);
        }
      }
    }

    #endregion
    #region Class Members

    /// <summary>
    /// This is always Valid here, and the internal setter discards its value. Subclasses may
    /// override both.
    /// </summary>
    public virtual TagValidity ConfigurationValid
    {
      get { return TagValidity.Valid; }
      internal set { }
    }
    public override XBDom DOM
    {
      get
      {
        return _tagDOM;
      }
    }
    public override int ID
    {
      get
      {
        if (_id == 0)
        {
          if (this.IsPopulated == false)
          {
            throw new InvalidOperationException("Tag DOM is not loaded.");
          }
          // The base class reads lTagID, TagName and ProdName, while StubTag reads ID, Name and
          // PDSG instead.
          _id = XBDom.GetElementValueAsInt(TagDOM.TagElement, "lTagID");
        }
        return _id;
      }
    }
    public override bool IsPopulated
    {
      get
      {
        return DOM.IsLoaded;
      }
    }
    public virtual bool IsRulesBound
    {
      get { return false; }
    }
    public virtual bool IsRulesValidationRequired
    {
      get { return false; }
    }
    public override string Key
    {
      get
      {
        // Example: PDSG "ABC" and ID 12 give "ABC.12". Either part can throw if it is not cached
        // and the DOM is not loaded.
        return GetKey(PDSG, ID);
      }
    }
    public override DateTime LastModified
    {
      get
      {
        if (_lastModified == DateTime.MinValue)
        {
          if (DOM.IsLoaded == false)
          {
            throw new InvalidOperationException("Tag DOM is not loaded.");
          }
          _lastModified = XBDom.GetElementValueAsDateTime(TagDOM.TagElement, "LastModified");
        }

        return _lastModified;
      }
      protected set
      {
        _lastModified= value;
      }
    }
    public override string Name
    {
      get
      {
        if (String.IsNullOrEmpty(_name))
        {
          if (DOM.IsLoaded == false)
          {
            throw new InvalidOperationException("Tag DOM is not loaded.");
          }
          _name = XBDom.GetElementValueAsString(TagDOM.TagElement, "TagName");
        }

        return _name;
      }
      // Assigning goes through the framework rename. The stored name may therefore be the
      // framework's reply rather than the assigned value, or stay unchanged if the reply is empty.
      set
      {
        Rename(value, true);
      }
    }
    public virtual string PartNumber
    {
      get
      {
        return "";
      }
    }
    public virtual TagValidity PerformanceValid
    {
      get { return TagValidity.Valid; }
      internal set { }
    }
    public virtual string PDSG
    {
      get
      {
        if (String.IsNullOrEmpty(_pdsg))
        {
          if (DOM.IsLoaded == false)
          {
            throw new InvalidOperationException("Tag DOM is not loaded.");
          }
          _pdsg = XBDom.GetElementValueAsString(TagDOM.TagElement, "ProdName");
        }

        return _pdsg;
      }
    }
    public IProject Project
    {
      get
      {
        return _project;
      }
    }
    public Repository Repository
    {
      get
      {
        return Project.Repository;
      }
    }
    public string SessionID
    {
      get
      {
        // Example: PDSG "ABC", project ID 7 and tag ID 12 give "ABC.7.12".
        return String.Format("{0}.{1}.{2}", this.PDSG, this.Project.ID, this.ID);
      }
    }
    public TagXBDom TagDOM
    {
      get
      {
        return _tagDOM;
      }
    }
    public virtual bool Valid
    {
      get
      {
        if (DOM.IsLoaded == false)
        {
          throw new InvalidOperationException("Tag DOM is not loaded.");
        }
        return XBDom.GetElementValueAsBool(TagDOM.TagElement, "Valid");
      }
    }
    public virtual string Version
    {
      get
      {
        if (String.IsNullOrEmpty(_version))
        {
          if (DOM.IsLoaded == false)
          {
            throw new InvalidOperationException("Tag DOM is not loaded.");
          }
          // Unlike the other lazy getters, this reads from TagsElement through an XPath into the
          // L3Rules product block, not from a direct child of the tag element.
          _version = XBDom.GetElementValueAsString(TagDOM.TagsElement, "./TAG/L3Rules/Project/Application/System/Product/TagVersion/Value");
        }

        return _version;
      }
      protected set
      {
        _version = value;
      }
    }

    public override XBFrameworkProxy XBFProxy
    {
      get
      {
        return Project.XBFProxy;
      }
    }

    public virtual void Refresh(XElement tag)
    {
      DOM.Load(tag);
    }
    public virtual void Refresh(string tagXML)
    {
      DOM.Load(tagXML);
    }
    public void Rename(string suggestedName, bool notifyFramework)
    {
      // This compares against the cached field, not the Name getter. If Name has not been read
      // yet, any non-empty suggestion gets past this check.
      if (suggestedName == _name)
      {
        return;
      }

      if (suggestedName.Length == 0)
      {
        return;
      }

      string renamedTagName = suggestedName;

      if (notifyFramework)
      {
        // The current Name, read lazily from the DOM if needed, is sent as the old name. An empty
        // or null reply aborts the rename.
        renamedTagName = XBFProxy.TagRename(this.PDSG, this.Project.Name, this.Project.ID, this.Name, suggestedName);

        if (String.IsNullOrEmpty(renamedTagName))
        {
          return;
        }
      }
      // Only the cached field changes; the TagName element in the DOM is not rewritten here.
      _name = renamedTagName;
    }

    #endregion
    #region Class Function Members

    /// <summary>
    /// This uses the same format as Key, so a key can be built from a PDSG and an ID without a Tag
    /// instance.
    /// </summary>
    public static string GetKey(string pdsg, int tagID)
    {
      return (pdsg + "." + tagID);
    }
    #endregion
  }

  /// <summary>
  /// Tag whose ID, Name and PDSG come from elements named ID, Name and PDSG. Its framework save and
  /// update hooks do nothing, and save reports success.
  /// </summary>
  public class StubTag : Tag 
  {
    public StubTag(IProject project, XElement tagElement) : base(project, tagElement)
    {

    }

    public override int ID
    {
      get
      {
        if (_id == 0)
        {
            if (DOM.IsLoaded == false)
            {
                throw new InvalidOperationException("Tag DOM is not loaded.");
            }
            _id = XBDom.GetElementValueAsInt(TagDOM.TagElement, TagElement_TagID);
        }
        return _id;
      }
    }
    public override string Name
    {
        get
        {
            if (String.IsNullOrEmpty(_name))
            {
                if (DOM.IsLoaded == false)
                {
                    throw new InvalidOperationException("Tag DOM is not loaded.");
                }
                _name = XBDom.GetElementValueAsString(TagDOM.TagElement, TagElement_TagName);
            }

            return _name;
        }
    }
    public override string PDSG
    {
        get
        {
            if (String.IsNullOrEmpty(_pdsg))
            {
                if (DOM.IsLoaded == false)
                {
                    throw new InvalidOperationException("Tag DOM is not loaded.");
                }
                _pdsg = XBDom.GetElementValueAsString(TagDOM.TagElement, TagElement_PDSG);
            }

            return _pdsg;
        }
    }

    internal override bool SaveToMIRENO()
    {
      return true;
    }

    internal override void UpdateDOM()
    {
    }

    internal override void UpdateFramework()
    {
    }

    private const string TagElement_PDSG = "PDSG";
    private const string TagElement_TagID = "ID";
    private const string TagElement_TagName = "Name";
  }
}
