/*
 * Keeps the event sinks that the server registers, keyed by integer parameter ID, and raises a
 * .NET DataChange event when the server reports a change for a numeric ID. Registration,
 * unregistration and change notices all parse the string ID as an integer and ignore IDs that
 * don't parse. Clear releases every stored sink through ComRelease, and Dispose calls it before
 * dropping the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BT2PROXYDATALib;

namespace Telvovel.XBF.Rules
{
  public class PrimusServerProxy : XBObject, IBT2ServerProxy
  {
    /// <summary>
    /// Each entry stays until its ID is unregistered or Clear runs.
    /// </summary>
    private Dictionary<int, IBT2ServerProxyEvents> _serverProxyEvents;

    public PrimusServerProxy() : base()
    {
      _serverProxyEvents = new Dictionary<int, IBT2ServerProxyEvents>();
    }

    protected override void Dispose(bool disposing)
    {
      if (!IsDisposed)
      {
        try
        {
          if (disposing)
          {
            // Release all registered server proxy events
            Clear();
          }
          _serverProxyEvents = null;
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
    }

    public override bool IsInitialized
    {
      get
      {
        return base.IsInitialized;
      }
    }

    internal IEnumerable<int> ParameterIDs
    {
      get
      {
        return _serverProxyEvents.Keys;
      }
    }

    public void Clear()
    {
      // The count is read once, and each pass removes the first entry, so three entries take three
      // passes and leave the map empty.
      for (int i = 0, n = _serverProxyEvents.Count(); i < n; i++)
      {
        var kvp = _serverProxyEvents.First() ;
        int key = kvp.Key ;
        IBT2ServerProxyEvents value = kvp.Value ;
        _serverProxyEvents.Remove(key);
        int count = ComRelease.Release(value);
        // A positive count means other references remain, which is only reported to the console.
        if (count > 0)
        {
          System.Console.WriteLine("Problem releasing ServerProxy Event " + key);
        }
        value = null;
      }
    }


    public event System.EventHandler<DataChangeEventArgs> DataChange;
    protected void onDataChange(DataChangeEventArgs e)
    {
      if (DataChange != null)
        DataChange(this, e);
    }

    void IBT2ServerProxy.DataChange(string ID, BT2ParameterData Data)
    {
      int id = 0;
      // A non-numeric ID such as "abc" raises no event.
      if (int.TryParse(ID,out id))
      {
        onDataChange(new DataChangeEventArgs(id));
      }
    }

    void IBT2ServerProxy.Reset()
    {
    }

    void IBT2ServerProxy.ServerRegisterLink(string ID, IBT2ServerProxyEvents Events)
    {
      try
      {
        int id = 0;
        if (int.TryParse(ID,out id))
        {
          // A duplicate ID makes Add throw, which the catch swallows, keeping the first sink.
          _serverProxyEvents.Add(id, Events);
        }
      }
      catch (Exception)
      {
      }
    }

    void IBT2ServerProxy.ServerUnRegisterLink(string ID, IBT2ServerProxyEvents Events)
    {
      try
      {
        int id = 0;
        if (int.TryParse(ID, out id))
        {
          if (_serverProxyEvents.ContainsKey(id))
          {
            _serverProxyEvents.Remove(id);
          }
          // The sink is released whether or not its ID was stored.
          ComRelease.FinalRelease(Events);
          Events = null;
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
