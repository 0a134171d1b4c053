/*
 * Configuration subclass that writes parameter values into a PrimusRules at lifecycle stages.
 * Created does nothing, Initialized passes updates to SetValue, and Loaded passes them to
 * PreloadValue. Prepared first preloads the user level and brand given to the constructor, then
 * the caller's updates. Load, Save, IsLoadedFromStream and IsConfiguratorReusable stay abstract.
 */
using System.Collections.Generic;

namespace Telvovel.XBF.Rules
{
   public abstract class XBuilderConfiguration : Configuration
   {
      private ECatUserLevel _userLevel;
      private string _brand;

      protected override void Dispose(bool disposing)
      {
         if (!this.IsDisposed)
         {
            base.Dispose(disposing);
         }
      }

      public override void DoCreatedActions(PrimusRules rules)
      {
         // no-op
      }

      public override void DoInitializedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null)
      {
         // A null update list means nothing is passed on.
         if (parameterUpdates != null)
         {
            rules.SetValue(parameterUpdates);
         }
      }
      public override void DoLoadedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null)
      {
         if (parameterUpdates != null)
         {
            rules.PreloadValue(parameterUpdates);
         }
      }

      public override void DoPreparedActions(PrimusRules rules, IEnumerable<KeyValuePair<string, object>> parameterUpdates = null)
      {
         // These two go first, so supplied updates naming the same parameters are passed after
         // them.
         rules.PreloadValue("Parameters.Private.iUserLevel", _userLevel);
         rules.PreloadValue("Parameters.Public.Session.sBrand", _brand);

         if (parameterUpdates != null)
         {
            rules.PreloadValue(parameterUpdates);
         }
      }

      //------------------------------------------------------------------------------
      #region Constructor
      //------------------------------------------------------------------------------
      public XBuilderConfiguration(string configuratorKey = "", string sessionID = "", bool generatesSAPData = false,
        ECatUserLevel userLevel = ECatUserLevel.Quoting, string brand = "")
         : base(configuratorKey, sessionID, generatesSAPData)
      {
         _userLevel = userLevel;
         _brand = brand;
      } 
      #endregion Constructor
   }
}
