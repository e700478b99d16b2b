// Stand-in for the hub program's side of the module runtime context: the hub can't be had here.
// Each call that the module makes on the hub is written to the console, and the state that the
// module reads (displays, users, common properties) is held here for the caller to set.
using System;
using System.Collections.Generic;
using System.Text;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Context.Hub;
using Intel.Unite.Common.Core;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Logging;

namespace UniteHub
{
    /// <summary>
    /// The runtime context that the hub hands to a module.
    /// </summary>
    public class HubRuntimeContext : IHubModuleRuntimeContext
    {
        public ILogManager LogManager { get; } = new HubLogManager();
        public HubConfigurationManager ConfigurationManager { get; } = new HubConfigurationManager();
        public IHubDisplayManager DisplayManager { get; } = new HubDisplayManager();
        public IMessageSender MessageSender { get; } = new HubMessageSender();
        public IHubSessionContext SessionContext { get; } = new HubSessionContext();

        IConfigurationManager IHubModuleRuntimeContext.ConfigurationManager => ConfigurationManager;
    }

    /// <summary>
    /// Writes the module's log lines to the console.
    /// </summary>
    public class HubLogManager : ILogManager
    {
        public void LogMessage(Guid moduleId, LogLevel level, string moduleName, string message)
        {
            Console.WriteLine($"{level} [{moduleName}] {message}");
        }

        public void LogException(Guid moduleId, string moduleName, string message, Exception exception)
        {
            Console.WriteLine($"Error [{moduleName}] {message}: {exception.GetType().Name}: {exception.Message}");
        }
    }

    /// <summary>
    /// Holds the hub's common properties and tells the module when they change.
    /// </summary>
    public class HubConfigurationManager : IConfigurationManager
    {
        private readonly Dictionary<string, string> _commonProperties = new Dictionary<string, string>();

        public event EventHandler CommonPropertiesUpdated;

        public KeyValuePair GetCommonProperty(string key)
        {
            return _commonProperties.TryGetValue(key, out var value) ? new KeyValuePair { Key = key, Value = value } : null;
        }

        public Dictionary<string, string> GetCommonProperties()
        {
            return new Dictionary<string, string>(_commonProperties);
        }

        /// <summary>
        /// No module properties are configured on this hub.
        /// </summary>
        public List<ConfigurationProperty> GetModuleProperties(Guid moduleId)
        {
            return new List<ConfigurationProperty>();
        }

        /// <summary>
        /// Sets a common property, such as the room Pin, and raises CommonPropertiesUpdated.
        /// </summary>
        public void SetCommonProperty(string key, string value)
        {
            _commonProperties[key] = value;
            CommonPropertiesUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The hub's displays: writes what is shown, hidden, allocated and deallocated on them.
    /// </summary>
    public class HubDisplayManager : IHubDisplayManager
    {
        public List<PhysicalDisplayInfo> AvailableDisplays { get; } = new List<PhysicalDisplayInfo> { new PhysicalDisplayInfo { Id = Guid.NewGuid() } };

        public void ShowHubScreen(Guid displayId)
        {
            Console.WriteLine($"Hub: show hub screen on display {displayId}");
        }

        public void HideHubScreen(Guid displayId, bool force)
        {
            Console.WriteLine($"Hub: hide hub screen on display {displayId}, force: {force}");
        }

        public void CloseMenu(Guid displayId)
        {
            Console.WriteLine($"Hub: close menu on display {displayId}");
        }

        public void AllocateUiInHubDisplayAsync(UiContract contract, HubAllocationInfo allocationInfo, Action<HubAllocationResult> callback)
        {
            Console.WriteLine($"Hub: allocate {allocationInfo.FriendlyName} on display {allocationInfo.PhysicalDisplay.Id}");
            callback(new HubAllocationResult { Success = true, AllocatedView = new DisplayView { HubAllocationInfo = allocationInfo } });
        }

        public void DeallocateUiFromHubDisplayAsync(DisplayView view, Action<HubAllocationResult> callback)
        {
            Console.WriteLine($"Hub: deallocate {view.HubAllocationInfo.FriendlyName} from display {view.HubAllocationInfo.PhysicalDisplay.Id}");
            callback(new HubAllocationResult { Success = true, AllocatedView = view });
        }
    }

    /// <summary>
    /// Writes each message sent to the clients, with its data as text.
    /// </summary>
    public class HubMessageSender : IMessageSender
    {
        public bool TrySendMessage(Message message)
        {
            Console.WriteLine($"Hub: message to clients, DataType {message.DataType}: {Encoding.UTF8.GetString(message.Data)}");
            return true;
        }
    }

    /// <summary>
    /// The session on this hub: its users and the hub itself.
    /// </summary>
    public class HubSessionContext : IHubSessionContext
    {
        public List<UserInfo> Users { get; } = new List<UserInfo>();
        public HubInfo MyHubInfo { get; } = new HubInfo { Name = Environment.MachineName };
    }
}
