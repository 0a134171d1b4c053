/*
 * Pool contract: Acquire hands out IPrimusRules instances and Release takes them back.
 */
namespace Telvovel.XBF.Rules
{
    using System;

    public interface IRulesPool : IXBObject, IDisposable
    {
        IPrimusRules Acquire();
        void Release(IPrimusRules rules);
    }
}
