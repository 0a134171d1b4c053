
/*
 * Supplies an XBuilderConfiguration that does no persistence work: Load reports success without
 * reading anything, Save does nothing, it never counts as loaded from a stream, and it never
 * reuses a configurator.
 */
namespace Telvovel.XBF.Rules
{
    public class DefaultXBuilderConfiguration : XBuilderConfiguration
    {
        public DefaultXBuilderConfiguration(string configuratorKey = "")
            : base(configuratorKey)
        { 
        }

        public override bool IsLoadedFromStream
        {
            get
            {
                return false;
            }
        }

        public override bool IsConfiguratorReusable(PrimusRules rules)
        {
            return false;
        }

        public override bool Load(PrimusRules rules)
        {
            return true;
        }

        public override void Save(PrimusRules rules)
        { 
        }
    }
}
