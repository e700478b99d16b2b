// Stand-in for the Windows runtime app service API (Windows.ApplicationModel.AppService), which
// exists only on Windows 10. The AldeLor app that would answer can't run here, so a connection
// always opens, and each message is written to the console and answered with Success.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.Foundation
{
    /// <summary>
    /// Handles an event raised by a Windows runtime object.
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Foundation.Collections
{
    /// <summary>
    /// The named values of an app service message.
    /// </summary>
    public sealed class ValueSet : Dictionary<string, object>
    {
    }
}

namespace Windows.ApplicationModel.AppService
{
    public enum AppServiceConnectionStatus
    {
        Unknown,
        Success
    }

    public enum AppServiceResponseStatus
    {
        Success
    }

    /// <summary>
    /// Why an app service connection was closed.
    /// </summary>
    public sealed class AppServiceClosedEventArgs
    {
    }

    /// <summary>
    /// The app's answer to a message.
    /// </summary>
    public sealed class AppServiceResponse
    {
        public AppServiceResponse(AppServiceResponseStatus status)
        {
            Status = status;
        }

        public AppServiceResponseStatus Status { get; }
    }

    /// <summary>
    /// A connection to an app service of another app.
    /// </summary>
    public sealed class AppServiceConnection : IDisposable
    {
        public string AppServiceName { get; set; }
        public string PackageFamilyName { get; set; }

        /// <summary>
        /// Raised when the app closes its end; no app runs here to close it.
        /// </summary>
#pragma warning disable CS0067
        public event TypedEventHandler<AppServiceConnection, AppServiceClosedEventArgs> ServiceClosed;
#pragma warning restore CS0067

        public Task<AppServiceConnectionStatus> OpenAsync()
        {
            return Task.FromResult(AppServiceConnectionStatus.Success);
        }

        public Task<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            Console.WriteLine($"AppService {AppServiceName} of {PackageFamilyName}: " + string.Join(", ", message.Select(x => x.Key + "=" + x.Value)));
            return Task.FromResult(new AppServiceResponse(AppServiceResponseStatus.Success));
        }

        public void Dispose()
        {
        }
    }
}
