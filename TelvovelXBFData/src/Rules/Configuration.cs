/*
 * Abstract base for configurator settings: it keeps the configurator key, session ID and SAP flag
 * given to the constructor, and lazily reads the library file path and ODBC value from a registry
 * subkey named by that key. The getters for LibraryFile, LibraryFileModified and ConfiguratorODBC
 * each call getConfiguratorInfo while their cached value is still empty or MinValue. One such read
 * fills all three fields, so a value the registry lacks is read again on every access. The stage
 * actions, Load and Save are left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Telvovel.XBF.Rules
{
   public abstract class Configuration : XBObject, IConfiguration
   {
      #region Private static members

      /// <summary>
      /// Path under HKEY_LOCAL_MACHINE; ConfiguratorKey is appended directly, so the trailing
      /// backslash separates the two.
      /// </summary>
      private const string REG_KEY_CONFIG = @"software\Telvovel Corp.\Configurator\";

      #endregion Private static members

      private string _libraryFile = "";
      private DateTime _libraryFileModified = DateTime.MinValue;

      private string _configuratorODBC = "";
      protected bool _generatesSAPData;
      protected string _configuratorKey;
      protected string _sessionID;


      /// <summary>
      /// With an empty key it returns at once, and every field keeps its default.
      /// </summary>
      private void getConfiguratorInfo()
      {
         if (this.ConfiguratorKey.Length == 0)
            return;
         
         // The RegistryKey is closed once read.
         using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY_CONFIG + this.ConfiguratorKey))
         if (key != null)
         {
            // Read errors are swallowed; a value already assigned stays, so the path survives if
            // only the ODBC read fails.
            try
            {
               _libraryFile = key.GetValue("BTLPath", "").ToString();
               _configuratorODBC = key.GetValue("ODBC", "").ToString();
            }
            catch
            {
            }

            // A missing or empty path leaves MinValue, so LibraryFileModified triggers another
            // registry read on every call.
            if (File.Exists(_libraryFile))
            {
               _libraryFileModified = File.GetLastWriteTimeUtc(_libraryFile);
            }
            else
            {
               _libraryFileModified = DateTime.MinValue;
            }
         }
      }

      #region IConfiguration Members

      public string LibraryFile
      {
         get
         {
            if (_libraryFile.Length == 0)
            {
               getConfiguratorInfo();
            }
            return _libraryFile;
         }
      }

      public DateTime LibraryFileModified
      {
         get
         {
            if (_libraryFileModified == DateTime.MinValue)
            {
               getConfiguratorInfo();
            }
            return _libraryFileModified;
         }
      }

      public string ConfiguratorKey
      {
         get { return _configuratorKey; }
      }

      public abstract void DoCreatedActions(PrimusRules rules);
      public abstract void DoInitializedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null);
      public abstract void DoLoadedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null);
      public abstract void DoPreparedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null);
      public abstract bool IsLoadedFromStream { get; }
      public abstract bool IsConfiguratorReusable(PrimusRules rules);
      public abstract bool Load(PrimusRules rules);
      public abstract void Save(PrimusRules rules);

      #endregion

      #region IBuildConfiguration Members

      public string ConfiguratorODBC
      {
         get
         {
            if (_configuratorODBC.Length == 0)
            {
               getConfiguratorInfo();
            }
            return _configuratorODBC;
         }
      }

      public bool GeneratesSAPData
      {
         get { return _generatesSAPData; }
      }

      public string SessionID
      {
         get { return _sessionID; }
      } 

      #endregion
      
      //------------------------------------------------------------------------------
      #region Protected Members
      //------------------------------------------------------------------------------
      protected override void Dispose(bool disposing)
      {
         // Guards so the base disposal runs only once.
         if (!this.IsDisposed)
         {
            base.Dispose(disposing);
         }
      } 
      #endregion Protected Members
      
      //------------------------------------------------------------------------------
      #region Constructor
      //------------------------------------------------------------------------------
      public Configuration(string configuratorKey = "", string sessionID = "", bool generatesSAPData = false)
      {
         _configuratorKey = configuratorKey;
         _sessionID = sessionID;
         _generatesSAPData = generatesSAPData;
      }
      #endregion Constructor
   }
}
