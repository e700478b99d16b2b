// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the module
// description and the base class of hub feature modules, with only the members that AldeLor uses.
using System;
using System.Windows;
using System.Windows.Threading;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Context.Hub;
using Intel.Unite.Common.Core;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Manifest;
using Intel.Unite.Common.Module.Common;

namespace Intel.Unite.Common.Module.Common
{
    /// <summary>
    /// The kind of a module.
    /// </summary>
    public enum ModuleType
    {
        FeatureModule
    }

    /// <summary>
    /// The platforms that a module runs on.
    /// </summary>
    [Flags]
    public enum ModuleSupportedPlatform
    {
        X86 = 1,
        X64 = 2,
        Desktop = 4,
        DotNet = 8,
        Win10 = 16,
        CloudDesktop = 32
    }

    /// <summary>
    /// What the hub shows of a module.
    /// </summary>
    public class ModuleInfo
    {
        public string Description { get; set; }
        public string Copyright { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Vendor { get; set; }
        public ModuleType ModuleType { get; set; }
        public ModuleSupportedPlatform SupportedPlatforms { get; set; }
        public Version Version { get; set; }
    }

    /// <summary>
    /// An image, as raw bytes of its file.
    /// </summary>
    public class UniteImage
    {
        public byte[] Data { get; set; }
    }
}

namespace Intel.Unite.Common.Module.Feature.Hub
{
    /// <summary>
    /// Where a feature module's tile is shown.
    /// </summary>
    public enum FeatureModuleType
    {
        SecondScreen
    }

    /// <summary>
    /// Base of the feature modules that the hub loads, shows on the clients and tells about the
    /// session.
    /// </summary>
    public abstract class HubFeatureModuleBase
    {
        protected HubFeatureModuleBase()
        {
        }

        protected HubFeatureModuleBase(IHubModuleRuntimeContext runtimeContext)
        {
            RuntimeContext = runtimeContext;
        }

        public IHubModuleRuntimeContext RuntimeContext { get; set; }
        public UniteImage ModuleImage { get; set; }
        public FeatureModuleType FeatureModuleType { get; set; }

        public abstract string HtmlUrlOrContent { get; }
        public abstract ModuleManifest ModuleManifest { get; }
        public abstract ModuleInfo ModuleInfo { get; }
        public abstract Dispatcher CurrentUiDispatcher { get; set; }

        public abstract void Load();
        public abstract void Unload();
        public abstract void IncomingMessage(Message message);
        public abstract void UserConnected(UserInfo userInfo);
        public abstract void UserDisconnected(UserInfo userInfo);
        public abstract void UserInfoChanged(UserInfo userInfo);
        public abstract void HubConnected(HubInfo hubInfo);
        public abstract void HubInfoChanged(HubInfo hubInfo);
        public abstract void HubDisconnected(HubInfo hubInfo);
        public abstract void SessionKeyChanged(KeyValuePair sessionKey);
        public abstract bool OkToSleepDisplay();

        /// <summary>
        /// Wraps a WPF element of the module so that the hub can show it on a display.
        /// </summary>
        protected UiContract CreateContract(FrameworkElement element)
        {
            return new UiContract(element);
        }
    }
}
