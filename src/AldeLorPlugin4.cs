using AldeLor.Command;
using AldeLor.UI;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Context.Hub;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Logging;
using Intel.Unite.Common.Manifest;
using Intel.Unite.Common.Module.Common;
using Intel.Unite.Common.Module.Feature.Hub;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using Windows.System;
using WindowsInput;
using Cursor = System.Windows.Forms.Cursor;

namespace AldeLor
{
    /// <summary>
    /// Represents a feature module for Unite.  Feature modules are loaded by the Hub.
    /// </summary>
    [Serializable]
    public class AldeLorPlugin4 : HubFeatureModuleBase
    {
        #region Data Members
        readonly IKeyboardSimulator _keyboardSimulator;

        /// <inheritdoc />
        public override string HtmlUrlOrContent => _html;

        /// <inheritdoc />
        public override ModuleManifest ModuleManifest => _moduleManifest;

        /// <inheritdoc />
        public override ModuleInfo ModuleInfo => _moduleInfo;

        /// <inheritdoc />
        public override Dispatcher CurrentUiDispatcher { get; set; }


        private bool LaunchedViaQuickAccess { get; set; }

        private ModuleInfo _moduleInfo;
        private ModuleManifest _moduleManifest;
        /// <summary>
        /// Fallback page that is shown until ReadHtmlContentAsync replaces it with the embedded
        /// HTML.
        /// </summary>
        private string _html = "<!DOCTYPE html><html><head><title>Error</title><script type='text/javascript'>window.onload=function(){alert();}</script></head><body onclick='alert()'><div>If you're reading this, something went wrong.</div></body></html>";
        private readonly List<DisplayView> _aldeLorQuickLaunchers = new List<DisplayView>();
        private readonly ICommandSerializer _serializer;
        private AppServiceConnection _appServiceConnection;

        #endregion Data Members

        #region Public Module Methods

        /// <summary>
        /// AldeLorPlugin4 constructor.
        /// </summary>
        public AldeLorPlugin4()
        {
            // One keyboard simulator is shared by all keystroke sequences in this module.
            _keyboardSimulator = new InputSimulator().Keyboard;
            _serializer = new JsonCommandSerializer();
            SetupModuleInfo();
            SetupManifest();
        }

        /// <summary>
        /// AldeLorPlugin4 constructor that initializes the IModuleRuntimeContext.
        /// </summary>
        /// <param name="runtimeContext">IModuleRuntimeContext that provides accessors to various helper members, both for module access to Unite, and for Unite access to the module.</param>
        public AldeLorPlugin4(Intel.Unite.Common.Context.Hub.IHubModuleRuntimeContext runtimeContext)
            : base(runtimeContext)
        {
            _keyboardSimulator = new InputSimulator().Keyboard;
            _serializer = new JsonCommandSerializer();
            SetupModuleInfo();
            SetupManifest();

            // Read the UI for the module
            ReadHtmlContentAsync().Wait();
        }
        #endregion Public Module Methods

        /// <summary>
        /// Creates an AppServiceConnection and sets the instance in _appServiceConnection.  There is a
        /// built-in retry mechanism so the caller should dispose any previous AppServiceConnection 
        /// first.
        /// </summary>
        /// <returns>The created connection</returns>
        private async Task<AppServiceConnection> CreateAppService()
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppService: Creating service connection...");
            var conn = new AppServiceConnection
            {
                AppServiceName = "com.aldelor.appservice",
                PackageFamilyName = "F3F176BD.AldeLor_p8qzvses5c8me"
            };

            // Try connecting up to 5 times
            AppServiceConnectionStatus status = AppServiceConnectionStatus.Unknown;
            int tries;
            // Tries to open up to 5 times, pausing 300 ms before every try after the first, so at
            // most 4 × 300 = 1200 ms of sleep on top of the OpenAsync calls. When all tries fail,
            // tries ends at 5. On success it holds the index of the try that worked, so 0 means
            // the first one.
            for (tries = 0; tries < 5; ++tries)
            {
                // Thread.Sleep blocks whatever thread the continuation runs on, which here is the
                // UI dispatcher.
                if (tries > 0)
                    Thread.Sleep(300);
                status = await conn.OpenAsync();
                if (status == AppServiceConnectionStatus.Success)
                    break;
            }
            // When every try fails the connection is disposed and null is returned, so callers
            // must expect null.
            if (status != AppServiceConnectionStatus.Success)
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AppService: Unable to open connection: {status} after {tries} tries...");
                conn.Dispose();
                return null;
            }
            else
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AppService: Connection established after {tries} tries: {status}");
            }
            

            // Runs when the app side closes the link. The check on _appServiceConnection keeps
            // this from firing twice if SendPin already dropped the connection after a failed
            // send. The hub screen is shown again and the field is cleared, so the next SendPin
            // opens a fresh connection.
            conn.ServiceClosed += async (AppServiceConnection sender, AppServiceClosedEventArgs args) =>
            {
                CurrentUiDispatcher.Invoke(() =>
                {
                    if (_appServiceConnection != null)
                    {
                        ShowHubScreen();
                        _appServiceConnection.Dispose();
                        _appServiceConnection = null;
                    }
                });

                // Service closed can happen for various reasons including failure deploying
                // or starting the Store, a delay lets processes calm down before
                // retriggering messages.
                Thread.Sleep(3000);

                // Sent after the pause so the tile shows the state of the app once it has settled,
                // for example LaunchAldeLor if it exited.
                await ManageUIButtons();
            };

            return conn;
        }

        /// <summary>
        /// Sends the current Pin to AldeLor if necessary
        /// </summary>
        /// <returns>True if the pin was sent consuming it, false if it failed and pin should not be cleared</returns>
        private async Task<bool> SendPin()
        {
            var pin = RuntimeContext.ConfigurationManager.GetCommonProperty("Pin");
            if (pin == null || pin.Value == null)
            {
                // With no pin there is nothing to send, so this counts as success and callers do
                // not retry.
                return true;
            }

            if (!IsAldeLorRunning())
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AppService: AldeLor not running, bailing out...");
                // Returns false so the caller retries once, in case the app process has not
                // appeared yet just after launch.
                return false;
            }

            bool succeeded;
            try
            {
                if (_appServiceConnection == null)
                {
                    // Opens a connection only when none is cached. The one that works is reused
                    // for later pins.
                    _appServiceConnection = await CreateAppService();

                    RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AppService: Sending current Pin: {pin.Value}");
                }
                else
                {
                    RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name,
                        $"AppService: Sending current Pin using existing connection: {pin.Value}");
                }

                ValueSet message = new ValueSet();
                // AldeLor accepts any command without validating it; since the plugin sends the pin,
                // the app will refresh its pin display.
                message.Add("Command", "UpdateUnitePin");
                message.Add("Pin", pin.Value);
                var response = await _appServiceConnection.SendMessageAsync(message);
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AppService: response: {response.Status}");
                // Only Success counts as delivered. Any other status, or an exception, drops the
                // connection below.
                succeeded = response.Status == AppServiceResponseStatus.Success;
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AppService: send failed {ex.Message}");
                succeeded = false;
            }

            // A failed connection is disposed and cleared so the next call starts over instead of
            // reusing a broken link.
            if (!succeeded && _appServiceConnection != null)
            {
                _appServiceConnection.Dispose();
                _appServiceConnection = null;
            }

            return succeeded;
        }

        #region Hub Requests

        /// <summary>
        /// Launches the AldeLor.
        /// </summary>
        public async void LaunchAldeLorApp()
        {
            try
            {
                WinAPIFunctions.LaunchApplication("aldelor://fullscreen", "AldeLor");
                // Gives the protocol launch a moment to start the process before SendPin checks
                // whether it is running.
                Thread.Sleep(200);

                // Pin sending runs on the UI dispatcher. If the first try fails, one more follows
                // 200 ms later, and there is never a third.
                await CurrentUiDispatcher.Invoke(async () => 
                {
                    if (!await SendPin())
                    {
                        Thread.Sleep(200);
                        await SendPin();
                    }
                });
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error launching aldelor://fullscreen", ex);
            }
        }

        /// <summary>
        /// Quits the AldeLor.
        /// </summary>
        public void QuitAldeLorApp()
        {
            try
            {
                // Cleared so a later session end with no users is again allowed to quit the app.
                LaunchedViaQuickAccess = false;
                WinAPIFunctions.LaunchApplication("aldelor://exit", "AldeLor");
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error calling aldelor://exit", ex);
            }
        }

        #endregion

        #region Module File Operations

        /// <summary>
        /// Asynchronously reads in the Module Image and returns it as a raw byte array.
        /// </summary>
        /// <returns>Returns a byte array associated with the embedded resource for the Module Image.</returns>
        private async Task<byte[]> GetModuleImageAsync()
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AldeLor.images.ic_AldeLor_blue_200.png");
                    await stream.CopyToAsync(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error streaming Module Image", ex);
                return null;
            }
        }

        /// <summary>
        /// Asynchronously reads in the content of a file.
        /// </summary>
        /// <returns>Returns a string containing the content of the file.</returns>
        private async Task<string> GetFileContentAsStringAsync()
        {
            //NOTE: Verify that you have set the properties on your HTML file as an EmbeddedResource using the build property pane in Visual Studio.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AldeLor.UI.Client.html"))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return await reader.ReadToEndAsync();
                    }
                }
            }
            // Returns null when the resource is missing, and ReadHtmlContentAsync then stores null
            // as the HTML.
            return null;
        }

        /// <summary>
        /// Reads the HTML content and sets it to a local variable, then loads the Module Image.
        /// </summary>    
        private async Task ReadHtmlContentAsync()
        {
            _html = await GetFileContentAsStringAsync();
            // Blocks on the image read. On failure GetModuleImageAsync returns null and the module
            // image carries no data.
            ModuleImage = new UniteImage { Data = GetModuleImageAsync().Result };
        }

        #endregion

        #region Module Setup

        /// <summary>
        /// Sets up the Module Info.  Here we read it dynamically from the plugin itself, thus saving us from hardcoding a bunch
        /// of values.
        /// </summary>
        private void SetupModuleInfo()
        {
            // Name, vendor and description come from the assembly's version resource, so they
            // change with the build metadata.
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            _moduleInfo = new ModuleInfo
            {
                Description = versionInfo.FileDescription,
                Copyright = versionInfo.LegalCopyright,
                Id = GetType().GUID,
                Name = versionInfo.ProductName,
                Vendor = versionInfo.CompanyName,
                ModuleType = ModuleType.FeatureModule,
                SupportedPlatforms = ModuleSupportedPlatform.X86 | ModuleSupportedPlatform.X64 | ModuleSupportedPlatform.Desktop | ModuleSupportedPlatform.DotNet | ModuleSupportedPlatform.Win10 | ModuleSupportedPlatform.CloudDesktop,
                Version = Assembly.GetExecutingAssembly().GetName().Version
            };
        }

        /// <summary>
        /// Setups the Module Manifest by hydrating it. 
        /// </summary>
        private void SetupManifest()
        {
            // Makes this a second-screen feature module on the hub.
            FeatureModuleType = FeatureModuleType.SecondScreen;
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            _moduleManifest = new ModuleManifest
            {
                Owner = UniteModuleOwner.Customer,
                Description = new MultiLanguageString(versionInfo.FileDescription),
                ModuleType = ModuleType.FeatureModule,
                EntryPoint = versionInfo.OriginalFilename,
                Files = new ManifestOsSet
                {
                    Windows = new Collection<ManifestFile>
                    {
                        new ManifestFile 
                        {
                            SourcePath = versionInfo.OriginalFilename,
                            TargetPath = versionInfo.OriginalFilename
                        }
                    }
                },
                Installers = new Collection<ManifestInstaller>(),
                MinimumUniteVersion = Version.Parse("4.1.0.423"),
                ModuleId = _moduleInfo.Id,
                ModuleVersion = _moduleInfo.Version,
                Name = new MultiLanguageString(versionInfo.FileDescription),
                Settings = new Collection<ConfigurationSetting>()
            };
        }

        #endregion

        #region Hub Notifications

        /// <inheritdoc />
        public override void HubInfoChanged(Intel.Unite.Common.Core.HubInfo hubInfo)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "HubInfoChanged: " + toLogString(hubInfo));
        }

        /// <inheritdoc />
        private void UserPresentationStarted()
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "UserPresentationStart");

            if (IsAldeLorRunning())
            {
                // Relaunching through the protocol brings the app forward and resends the pin
                // before the minimize keystrokes are sent.
                LaunchAldeLorApp();

                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, @"AldeLor is running, minimizing it...");

                // Use winkey + shift + enter and winkey + m to minimize
                _keyboardSimulator.Sleep(100).ModifiedKeyStroke(new[] { WindowsInput.Native.VirtualKeyCode.LWIN, WindowsInput.Native.VirtualKeyCode.LSHIFT },
                    new[] { WindowsInput.Native.VirtualKeyCode.RETURN }).Sleep(200).ModifiedKeyStroke(WindowsInput.Native.VirtualKeyCode.LWIN, WindowsInput.Native.VirtualKeyCode.VK_M);
            }

            // Shown last so the hub screen sits in front of the minimized app while someone
            // presents.
            ShowHubScreen();
        }

        /// <inheritdoc />
        private void UserPresentationEnded()
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "UserPresentationEnd");

            // Returns while any user is still presenting, so the app is resumed only when nobody
            // presents.
            if (RuntimeContext.SessionContext.Users != null)
            {
                foreach (var user in RuntimeContext.SessionContext.Users)
                {
                    if (user.IsPresenting)
                    {
                        return;
                    }
                }
            }

            if (IsAldeLorRunning())
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, @"Resuming AldeLor...");
                // The hub is hidden first so the relaunched app in fullscreen is not covered.
                HideHubScreen();

                LaunchAldeLorApp();
            }
        }

        /// <inheritdoc />
        public override void HubConnected(Intel.Unite.Common.Core.HubInfo hubInfo)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "HubConnected: " + toLogString(hubInfo));
        }

        /// <inheritdoc />
        public override void HubDisconnected(Intel.Unite.Common.Core.HubInfo hubInfo)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "HubDisconnected: " + toLogString(hubInfo));
        }

        /// <inheritdoc />
        public async void ConfigurationManager_CommonPropertiesUpdated(object sender, EventArgs e)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "CommonPropertiesUpdated: {" + toLogString(RuntimeContext.ConfigurationManager.GetCommonProperties()) + "}");

            // send pin if needed to inform the tile
            await CurrentUiDispatcher.Invoke(async () =>
            {
                // Same single retry as LaunchAldeLorApp, so a pin change reaches the app even if
                // the first send hits a connection that has just closed.
                if (!await SendPin())
                {
                    Thread.Sleep(200);
                    await SendPin();
                }
            });
        }
        #endregion Hub Notifications

        #region Alt+Tab Spoofing for Quick Access

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Handles a click on the AldeLor quick access launcher.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnQuickAccessClicked(object sender, EventArgs e)
        {
            // Set so UserDisconnected leaves the app running when the last user leaves after a
            // launch from the hub button.
            LaunchedViaQuickAccess = true;
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "QuickAccessClicked!!!");
            var message = new AldeLorCommand(_serializer)
            {
                ButtonType = (await IsAldeLorInstalled()) ? AldeLorCommand.AldeLorButton.LaunchAldeLor : AldeLorCommand.AldeLorButton.LaunchStore
            };
            // Routes the click through the same handler as client commands. The app is launched
            // when the aldelor protocol is supported, otherwise the Store opens.
            IncomingMessage(message.ToMessage());
        }

        /// <summary>
        /// Keeps the view allocated for the AldeLor Control Icon on the Hub.
        /// </summary>
        public void AllocatePresentationCallback(HubAllocationResult hubAllocationResult)
        {
            try
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AllocatePresentationCallback: " + hubAllocationResult.Success.ToString());

                // Only successful allocations that carry allocation info are kept.
                // RemoveQuickAccessLaunchers deallocates only these.
                if (hubAllocationResult.Success && (hubAllocationResult.AllocatedView.HubAllocationInfo != null))
                {
                    _aldeLorQuickLaunchers.Add(hubAllocationResult.AllocatedView);
                }
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error Allocating Control", ex);
            }
        }

        /// <summary>
        /// Displays the AldeLor Control Icon on the Hub.
        /// </summary>
        private void ShowQuickAccessControlIcon()
        {
            foreach (var display in RuntimeContext.DisplayManager.AvailableDisplays)
            {
                AldeLorQuickAccessLauncher quickAccessLauncher = null;
                // The launcher control is created on the UI dispatcher because WPF controls belong
                // to the thread that creates them.
                CurrentUiDispatcher.Invoke(() =>
                {
                    quickAccessLauncher = new AldeLorQuickAccessLauncher();
                    quickAccessLauncher.Clicked += OnQuickAccessClicked;
                });
                try
                {
                    var contract = CreateContract(quickAccessLauncher);
                    // Places one launcher on each available display. A new Tag is used for every
                    // allocation, and the result arrives later in AllocatePresentationCallback.
                    RuntimeContext.DisplayManager.AllocateUiInHubDisplayAsync(contract, new HubAllocationInfo
                    {
                        PhysicalDisplay = display,
                        ModuleOwnerId = ModuleInfo.Id,
                        ViewType = HubDisplayViewType.HubObject,
                        FriendlyName = "AldeLor Launcher",
                        Tag = Guid.NewGuid()
                    }, AllocatePresentationCallback);
                }
                catch (Exception ex)
                {
                    RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error in AddQuickAccessLaunchers", ex);
                }
            }
        }

        /// <summary>
        /// DeallocateUiFromHubDisplay is called asynchronously to remove AldeLor Control icon that was displayed using AllocateUiInHubDisplayAsync.
        /// </summary>
        /// <param name="hubAllocationResult"></param>
        public void DeallocateUiFromHubDisplay(HubAllocationResult hubAllocationResult)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "DeallocateUiFromHubDisplay: " + hubAllocationResult.Success.ToString());
        }

        /// <summary>
        /// Remove AldeLor Quick Access Control icons that were added using ShowQuickAccessControlIcon
        /// </summary>
        private void RemoveQuickAccessLaunchers()
        {
            try
            {
                foreach (var aldeLorQuickLaunchView in _aldeLorQuickLaunchers)
                {
                    RuntimeContext.DisplayManager.DeallocateUiFromHubDisplayAsync(aldeLorQuickLaunchView, DeallocateUiFromHubDisplay);
                }
                // The list is cleared right after the requests are issued. Results arrive in
                // DeallocateUiFromHubDisplay, which only logs them.
                _aldeLorQuickLaunchers.Clear();
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error in RemoveQuickAccessLaunchers", ex);
            }
        }
        #endregion

        #region Module Methods

        /// <inheritdoc />
        public override void Load()
        {
            // Paired with the removal in Unload so the handler is not left attached after the
            // module unloads.
            RuntimeContext.ConfigurationManager.CommonPropertiesUpdated += ConfigurationManager_CommonPropertiesUpdated;
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "Loading plugin with common properties: {" + toLogString(RuntimeContext.ConfigurationManager.GetCommonProperties()) +
                "}, module properties: {" + toLogString(RuntimeContext.ConfigurationManager.GetModuleProperties(_moduleInfo.Id)) +
                "}, hubInfo: {" + toLogString(RuntimeContext.SessionContext.MyHubInfo) + "}");

            // Read the UI for the module
            ReadHtmlContentAsync().Wait();

            // Called on every Load. Launchers added again are appended to _aldeLorQuickLaunchers.
            ShowQuickAccessControlIcon();
        }

        /// <inheritdoc />
        public override void Unload()
        {
            RuntimeContext.ConfigurationManager.CommonPropertiesUpdated -= ConfigurationManager_CommonPropertiesUpdated;
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "Unloading plugin");
            RemoveQuickAccessLaunchers();
        }

        /// <inheritdoc />
        public override void UserConnected(Intel.Unite.Common.Core.UserInfo userInfo)
        {
            int numUsers = (RuntimeContext.SessionContext.Users != null) ? RuntimeContext.SessionContext.Users.Count : 0;
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, String.Format("UserConnected: {0}, total: {1}", toLogString(userInfo), numUsers));
        }

        /// <inheritdoc />
        public override async void UserDisconnected(Intel.Unite.Common.Core.UserInfo userInfo)
        {
            int numUsers = (RuntimeContext.SessionContext.Users != null) ? RuntimeContext.SessionContext.Users.Count : 0;
            if (RuntimeContext.SessionContext.Users != null)
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, String.Format("UserDisconnected: {0}, total: {1}", toLogString(userInfo), numUsers));
            }

            // Quits only when the session has no users left and the app was not started from the
            // hub launcher button.
            if (0 == numUsers && IsAldeLorRunning())
            {
                if (!LaunchedViaQuickAccess)
                {
                    ShowHubScreen();
                    QuitAldeLorApp();

                    // Updates the tile once the app has been asked to exit.
                    await ManageUIButtons();
                }
            }
        }

        /// <inheritdoc />
        public override bool OkToSleepDisplay()
        {
            // Never holds the display awake.
            return true;
        }

        /// <inheritdoc />
        public override void SessionKeyChanged(Intel.Unite.Common.Core.KeyValuePair sessionKey)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name,
                $"SessionKeyChanged {sessionKey.Key}: {sessionKey.Value}");
        }

        /// <inheritdoc />
        public override void UserInfoChanged(Intel.Unite.Common.Core.UserInfo userInfo)
        {
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "UserInfoChanged " + toLogString(userInfo));

            // Every UserInfo change is treated as a presentation start or end, so a change that
            // keeps IsPresenting true runs the start path again.
            if (userInfo.IsPresenting)
            {
                UserPresentationStarted();
            }
            else
            {
                UserPresentationEnded();
            }
        }

        /// <summary>
        /// Gets the first PhysicalDisplay
        /// </summary>
        /// <returns>Id of the first PhysicalDisplay, Guid.Empty if none</returns>
        private Guid GetDefaultDisplayId()
        {
            var availableDisplays = RuntimeContext.DisplayManager.AvailableDisplays;

            // Guid.Empty is passed on to the display manager when there is no display.
            if (availableDisplays == null || availableDisplays.Count == 0)
            {
                return Guid.Empty;
            }

            // Hub screen show and hide always target the first listed display only.
            var displayInfo = availableDisplays.First();

            if (displayInfo == null)
            {
                return Guid.Empty;
            }

            return displayInfo.Id;
        }

        /// <summary>
        /// Shows Hub screen using Unite's display manager
        /// </summary>
        private void ShowHubScreen()
        {
            RuntimeContext.DisplayManager.ShowHubScreen(GetDefaultDisplayId());
        }

        /// <summary>
        /// Hides Hub screen using Unite's display manager
        /// </summary>
        private void HideHubScreen()
        {
            // BeginAction - Fix for [UNITE-1818] - Display issue: Outside the top menu DESKTOP, the pc desktop is not visible properly in collab on podium (Non BT mode) 
            //              In the fix, I make sure the Win-R dialogue created by WM_HOTKEY is closed and not refocused due to windows message delivery ordering weirdness in the windows system.            
            // After WM_HOTKEY, or progmatic hotkey command keyboard simulator just typed via pinvoke to win32 application, windows will not send WM_ACTIVATEAPP to the right apps since our app is only for Podium, 
            // found that when message queue is delivered under idle state, the message order will cause the WM_KEYUP after WM_KEYDOWN cause Windows Run dialog to be re-focused.
            
            // This appears if we use non simulated keyboard messages via WM_KEYDOWN/WM_KEYUP
            _keyboardSimulator.ModifiedKeyStroke(WindowsInput.Native.VirtualKeyCode.LWIN, WindowsInput.Native.VirtualKeyCode.VK_R).Sleep(50).KeyPress(WindowsInput.Native.VirtualKeyCode.ESCAPE);

            // EndAction
            RuntimeContext.DisplayManager.HideHubScreen(GetDefaultDisplayId(), true);
            RuntimeContext.DisplayManager.CloseMenu(GetDefaultDisplayId());
        }

        /// <summary>
        /// Returns true if AldeLor is running
        /// </summary>
        private static bool IsAldeLorRunning()
        {
            var processes = Process.GetProcessesByName("AldeLor");
            // Checks by process name only, so any process called AldeLor counts as running.
            return (processes != null && processes.Length > 0);
        }

        /// <summary>
        /// Will kill any running instance of the specified application
        /// </summary>
        private static void CloseApp(string appName)
        {
            var processes = Process.GetProcessesByName(appName);
            if (processes != null)
            {
                foreach (Process process in processes)
                {
                    try
                    {
                        // Exceptions are swallowed so that one process that cannot be killed, or
                        // has already exited, does not stop the rest.
                        process.Kill();

                        // Sleeping a little bit in case there are further instances that need closing, to prevent 
                        // triggering app restarts while being killed
                        Thread.Sleep(200);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Querys whether or not the AldeLor app is installed on the Podium (if the aldelor:// protocol is supported).
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> IsAldeLorInstalled()
        {
            // Installation is inferred from whether the aldelor protocol is available for launch.
            var status = await Launcher.QueryUriSupportAsync(new Uri("aldelor://fullscreen"), LaunchQuerySupportType.Uri);
            return (status == LaunchQuerySupportStatus.Available);
        }

        /// <summary>
        /// Updates the buttons tile based on the state of the system. AldeLor installed, AldeLor running, etc.
        /// </summary>
        /// <param name="launchStoreApp">true if the user launched the store app, if this is true and the App is not
        /// yet installed the button will be set to ExitStore</param>
        /// <returns></returns>
        private async Task ManageUIButtons(bool launchStoreApp = false)
        {
            // Starts as LaunchStore and falls through to it when the app is not installed and the
            // Store was not just opened.
            var button = AldeLorCommand.AldeLorButton.LaunchStore;
            if (await IsAldeLorInstalled())
            {
                // Show "EXIT ALDELOR"
                if (IsAldeLorRunning())
                {
                    button = AldeLorCommand.AldeLorButton.ExitAldeLor;
                }
                // Show "LAUNCH ALDELOR"
                else
                {
                    button = AldeLorCommand.AldeLorButton.LaunchAldeLor;
                }
            }
            // AldeLor not installed
            else
            {
                // Store in-progress, make the Tile allow to cancel
                if (launchStoreApp)
                {
                    button = AldeLorCommand.AldeLorButton.ExitStore;
                }
                // Store NOT in-progress, make the Tile present the install button
                else
                {
                    button = AldeLorCommand.AldeLorButton.LaunchStore;
                }
            }

            // Send UI request for client
            var message = new AldeLorCommand(_serializer) { ButtonType = button };
            // A failed send is only logged. The tile keeps its previous button until the next
            // update.
            if (RuntimeContext.MessageSender.TrySendMessage(message.ToMessage()))
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"SendMessage to client, Show button: {button}, command: {message.PrintObject()}");
            }
            else
            {
                RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"SendMessage to client failed: Show button: {button}");
            }
        }

        /// <inheritdoc />
        public override async void IncomingMessage(Intel.Unite.Common.Command.Message message)
        {
            // Parse command from client
            var command = _serializer.Deserialize<AldeLorCommand>(message.Data);
            RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"IncomingMessage from client, Action: ({command.ButtonType})");

            switch (command.ButtonType)
            {
                // Waits 1 s before answering so the Store or app state has time to change before
                // the state is reported.
                case AldeLorCommand.AldeLorButton.RequestState:
                    // Sometimes we get the request state message before the store has
                    // been launched or closed, we need to retransmit to be sure
                    Thread.Sleep(1000);
                    await ManageUIButtons();
                    break;

                case AldeLorCommand.AldeLorButton.LaunchStore:
                    // The hub is hidden so the Store window that opens can be seen.
                    HideHubScreen();
                    try
                    {
                        // Open the Store page to install AldeLor when not installed
                        Process.Start("ms-windows-store://pdp/?ProductId=9nblggh52639");
                    }
                    catch (Exception ex)
                    {
                        RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error launching ms-windows-store://pdp/?ProductId=9nblggh52639", ex);
                    }
                    // Sent 200 ms after the Store starts, the same win+shift+enter keystroke used
                    // for the app in UserPresentationStarted.
                    _keyboardSimulator.Sleep(200).ModifiedKeyStroke(new[] { WindowsInput.Native.VirtualKeyCode.LWIN, WindowsInput.Native.VirtualKeyCode.LSHIFT }, new[] { WindowsInput.Native.VirtualKeyCode.RETURN });
                    // true makes the tile offer ExitStore while the app is not yet installed.
                    await ManageUIButtons(true);
                    break;

                case AldeLorCommand.AldeLorButton.ExitStore:
                    ShowHubScreen();
                    // Kills the Store process by name, then gives the hub process its foreground
                    // window back.
                    CloseApp("WinStore.app");
                    await ManageUIButtons();
                    SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
                    break;

                case AldeLorCommand.AldeLorButton.LaunchAldeLor:
                    // The hub is hidden before launch so the app's fullscreen window is visible.
                    HideHubScreen();
                    LaunchAldeLorApp();
                    try
                    {
                        if (CurrentUiDispatcher != null)
                        {
                            await CurrentUiDispatcher.InvokeAsync(() =>
                            {
                                // Move mouse out of the way
                                Cursor.Position = new System.Drawing.Point(Int32.MaxValue, 400);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error moving cursor", ex);
                    }
                    await ManageUIButtons();
                    break;

                case AldeLorCommand.AldeLorButton.ExitAldeLor:
                    if (IsAldeLorRunning())
                    {
                        // The quit is skipped when the app is not running, and the hub screen is
                        // still shown and the tile updated below.
                        QuitAldeLorApp();

                        // Sleep to allow AldeLor to shut down and quit gracefully
                        Thread.Sleep(200);
                    }
                    ShowHubScreen();
                    await ManageUIButtons();
                    break;

                default:
                    // Commands with an unknown button type are only logged and do not change
                    // anything.
                    RuntimeContext.LogManager.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"AldeLor: Unknown message.DataType: {message.DataType}");
                    break;
            }
        }

        #endregion

        #region Logging

        /// <summary>
        /// Converts a list of module configs to a string list comma separated, example: "this1:that1, this2:that2"
        /// </summary>
        public static string toLogString(IEnumerable<ConfigurationProperty> moduleConfigs)
        {
            if (null == moduleConfigs)
            {
                return "{null}";
            }
            // Example: properties {A:1} and {B:2} give "A:1, B:2". An empty list gives an empty
            // string and null gives "{null}".
            return string.Join(", ", moduleConfigs.Select(x => x.Property.Key + ":" + x.Property.Value));
        }

        /// <summary>
        /// Converts a dictionary to a string list comma separated, example: "this1:that1, this2:that2"
        /// </summary>
        public static string toLogString(Dictionary<string, string> source)
        {
            if (null == source)
            {
                return "{null}";
            }
            return string.Join(", ", source.Select(x => x.Key + ":" + x.Value));
        }

        /// <summary>
        /// Converts an enumerable to a string list comma separated, example: "this1:that1, this2:that2"
        /// </summary>
        public static string toLogString(IEnumerable<Intel.Unite.Common.Core.KeyValuePair> source)
        {
            if (null == source)
            {
                return "{null}";
            }
            return string.Join(", ", source.Select(x => x.Key + ":" + x.Value));
        }

        /// <summary>
        /// Prints a HubInfo
        /// </summary>
        private static string toLogString(Intel.Unite.Common.Core.HubInfo hubInfo)
        {
            if (hubInfo == null)
            {
                return "HubInfo {null}";
            }
            // Nested braces are doubled to stay literal in String.Format. For example, hub "R1"
            // not presenting with key X:1 gives "HubInfo {name: R1, presenting: False, properties:
            // X:1}".
            return String.Format("HubInfo {{name: {0}, presenting: {1}, properties: {2}}}", hubInfo.Name, hubInfo.IsPresenting, toLogString(hubInfo.HubKeys));
        }

        /// <summary>
        /// Prints a UserInfo
        /// </summary>
        private static string toLogString(Intel.Unite.Common.Core.UserInfo userInfo)
        {
            return String.Format("User: {{ {0}<{1}>, presenting: {2}}}", userInfo.Name, userInfo.Email, userInfo.IsPresenting);
        }

        #endregion
    }
}
