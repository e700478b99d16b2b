// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the runtime
// context that the hub hands to a module, with only the members that AldeLor uses.
using System.Collections.Generic;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Core;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Logging;

namespace Intel.Unite.Common.Context.Hub
{
    /// <summary>
    /// The hub's services, as a module on the hub reaches them.
    /// </summary>
    public interface IHubModuleRuntimeContext
    {
        ILogManager LogManager { get; }
        IConfigurationManager ConfigurationManager { get; }
        IHubDisplayManager DisplayManager { get; }
        IMessageSender MessageSender { get; }
        IHubSessionContext SessionContext { get; }
    }

    /// <summary>
    /// The session in progress on the hub.
    /// </summary>
    public interface IHubSessionContext
    {
        List<UserInfo> Users { get; }
        HubInfo MyHubInfo { get; }
    }
}
