/*
 * Drives an AldeLorPlugin4 through hub callbacks and checks what it does by reading the console,
 * which the constructor redirects into a StringWriter. xUnit builds a new instance for each test,
 * so the captured console, the HubRuntimeContext and the module start fresh every time. Dispose
 * puts the console back, removes LAUNCHER_SCHEMES and ends any AldeLor process a test started.
 * Tests that start AldeLor copy /bin/sleep, so they need a Unix-like system. TakeOutput clears the
 * capture after each read, so each assertion sees only what was written since the last call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AldeLor.Command;
using Intel.Unite.Common.Command.Serialize;
using Intel.Unite.Common.Core;
using Intel.Unite.Common.Display.Hub;
using UniteHub;
using Xunit;

namespace AldeLor.Tests
{
    /// <summary>
    /// AldeLorPlugin4 as the hub runs it, joined to the stand-in hub context. The tests of one
    /// class run one after another, so the console and the AldeLor process are theirs alone.
    /// </summary>
    public class AldeLorPlugin4Tests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore it; otherwise later console output would keep going into
        /// this instance's writer.
        /// </summary>
        private readonly TextWriter _originalOut = Console.Out;
        private readonly StringWriter _console = new StringWriter();
        private readonly HubRuntimeContext _context = new HubRuntimeContext();
        private readonly AldeLorPlugin4 _module;
        /// <summary>
        /// Stays null unless a test calls StartAldeLor, and Dispose only kills the process when it
        /// is set.
        /// </summary>
        private Process _aldeLor;

        public AldeLorPlugin4Tests()
        {
            Console.SetOut(_console);
            _module = new AldeLorPlugin4(_context);
        }

        public void Dispose()
        {
            Console.SetOut(_originalOut);
            // Setting the variable to null removes it, so a scheme set by one test does not reach
            // the next.
            Environment.SetEnvironmentVariable("LAUNCHER_SCHEMES", null);
            if (_aldeLor != null)
            {
                _aldeLor.Kill();
                // Waiting after Kill makes sure this AldeLor has ended before another test starts
                // one with the same name.
                _aldeLor.WaitForExit();
            }
        }

        /// <summary>
        /// Starts a process named AldeLor: a copy of sleep under that name.
        /// </summary>
        private void StartAldeLor()
        {
            // A fresh folder for each copy lets the file be named exactly AldeLor, so the process
            // name matches, without clashing with earlier copies.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var program = Path.Combine(folder, "AldeLor");
            File.Copy("/bin/sleep", program);
            // The argument 60 keeps sleep alive for 60 seconds, far longer than a test runs, so
            // the module sees a running AldeLor.
            _aldeLor = Process.Start(new ProcessStartInfo(program, "60") { UseShellExecute = false });
        }

        /// <summary>
        /// Returns what was written to the console so far and starts over.
        /// </summary>
        private string TakeOutput()
        {
            var output = _console.ToString();
            // Clearing the writer's underlying builder empties the capture, so the next call
            // returns only newer output.
            _console.GetStringBuilder().Clear();
            return output;
        }

        [Fact]
        public void HubCreatesModuleFromAssembly()
        {
            Assert.Equal("AldeLor", _module.ModuleInfo.Name);
            Assert.False(string.IsNullOrEmpty(_module.ModuleInfo.Vendor));
            Assert.False(string.IsNullOrEmpty(_module.ModuleInfo.Description));
            Assert.Equal("AldeLor.dll", _module.ModuleManifest.EntryPoint);
            Assert.Contains("window.IntelUnite.sendMessage", _module.HtmlUrlOrContent);
            Assert.DoesNotContain("something went wrong", _module.HtmlUrlOrContent);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, _module.ModuleImage.Data.Take(4));
        }

        [Fact]
        public void TileCommandRoundTrips()
        {
            var serializer = new JsonCommandSerializer();
            var message = new AldeLorCommand(serializer) { ButtonType = AldeLorCommand.AldeLorButton.ExitStore }.ToMessage();

            // Deserializing message.Data must give back ExitStore, which shows that ToMessage
            // carries the button in its data.
            Assert.Equal(AldeLorCommand.AldeLorButton.ExitStore, serializer.Deserialize<AldeLorCommand>(message.Data).ButtonType);
        }

        [Fact]
        public void LastUserLeavingQuitsRunningAldeLor()
        {
            Environment.SetEnvironmentVariable("LAUNCHER_SCHEMES", "aldelor");
            StartAldeLor();
            _context.SessionContext.Users.Add(new UserInfo { Name = "bob" });

            // Bob is still listed in the session, so Ann leaving must not produce any hub action.
            _module.UserDisconnected(new UserInfo { Name = "ann" });
            Assert.DoesNotContain("Hub:", TakeOutput());

            // Emptying the list before Bob's disconnect makes him the last user to leave.
            _context.SessionContext.Users.Clear();
            _module.UserDisconnected(new UserInfo { Name = "bob" });
            var output = TakeOutput();
            Assert.Contains("Hub: show hub screen", output);
            Assert.Contains("Error calling aldelor://exit", output);
            // The exit button must also be sent out to clients as a message.
            Assert.Contains("Hub: message to clients, DataType 4: {\"ButtonType\":4}", output);
        }

        [Fact]
        public void PresentingShowsHubScreenUntilNobodyPresents()
        {
            var ann = new UserInfo { Name = "ann", IsPresenting = true };
            _context.SessionContext.Users.Add(ann);
            _context.SessionContext.Users.Add(new UserInfo { Name = "bob", IsPresenting = true });

            // Ann and Bob are both presenting here.
            _module.UserInfoChanged(ann);
            Assert.Contains("Hub: show hub screen", TakeOutput());

            StartAldeLor();
            // Bob still presents, so even with AldeLor running there must be no hide and no
            // resume.
            ann.IsPresenting = false;
            _module.UserInfoChanged(ann);
            var output = TakeOutput();
            Assert.DoesNotContain("Hub: hide", output);
            Assert.DoesNotContain("Resuming AldeLor", output);
        }

        [Fact]
        public void UnloadDeallocatesKeptViews()
        {
            var display = _context.DisplayManager.AvailableDisplays[0];
            _module.AllocatePresentationCallback(new HubAllocationResult
            {
                Success = true,
                AllocatedView = new DisplayView { HubAllocationInfo = new HubAllocationInfo { PhysicalDisplay = display, FriendlyName = "kept" } }
            });
            _module.AllocatePresentationCallback(new HubAllocationResult
            {
                Success = false,
                AllocatedView = new DisplayView { HubAllocationInfo = new HubAllocationInfo { PhysicalDisplay = display, FriendlyName = "failed" } }
            });

            _module.Unload();
            // Calling Unload a second time checks that kept views are deallocated only once.
            _module.Unload();

            var output = TakeOutput();
            // Only the view from the successful allocation may be deallocated, and only once
            // across both Unload calls.
            Assert.Single(output.Split('\n'), x => x.StartsWith("Hub: deallocate"));
            Assert.Contains("Hub: deallocate kept", output);
        }
    }
}
