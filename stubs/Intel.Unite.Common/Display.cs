// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the hub's
// displays and the views that a module places on them, with only the members that AldeLor uses.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Intel.Unite.Common.Display
{
    /// <summary>
    /// A display attached to the hub.
    /// </summary>
    public class PhysicalDisplayInfo
    {
        public Guid Id { get; set; }
    }
}

namespace Intel.Unite.Common.Display.Hub
{
    /// <summary>
    /// How a view sits on a hub display.
    /// </summary>
    public enum HubDisplayViewType
    {
        HubObject
    }

    /// <summary>
    /// Where and for whom a view is placed on a hub display.
    /// </summary>
    public class HubAllocationInfo
    {
        public PhysicalDisplayInfo PhysicalDisplay { get; set; }
        public Guid ModuleOwnerId { get; set; }
        public HubDisplayViewType ViewType { get; set; }
        public string FriendlyName { get; set; }
        public Guid Tag { get; set; }
    }

    /// <summary>
    /// A view that the hub placed on one of its displays.
    /// </summary>
    public class DisplayView
    {
        public HubAllocationInfo HubAllocationInfo { get; set; }
    }

    /// <summary>
    /// A module's WPF element, handed to the hub to be shown on a display.
    /// </summary>
    public class UiContract
    {
        public UiContract(FrameworkElement element)
        {
            Element = element;
        }

        public FrameworkElement Element { get; }
    }

    /// <summary>
    /// The answer to an allocation or deallocation.
    /// </summary>
    public class HubAllocationResult
    {
        public bool Success { get; set; }
        public DisplayView AllocatedView { get; set; }
    }

    /// <summary>
    /// The hub's displays: the hub screen, its menu and the views that modules place on them.
    /// </summary>
    public interface IHubDisplayManager
    {
        List<PhysicalDisplayInfo> AvailableDisplays { get; }
        void ShowHubScreen(Guid displayId);
        void HideHubScreen(Guid displayId, bool force);
        void CloseMenu(Guid displayId);
        void AllocateUiInHubDisplayAsync(UiContract contract, HubAllocationInfo allocationInfo, Action<HubAllocationResult> callback);
        void DeallocateUiFromHubDisplayAsync(DisplayView view, Action<HubAllocationResult> callback);
    }
}
