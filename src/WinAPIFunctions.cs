using System;
using System.Diagnostics;

namespace AldeLor
{
    /// <summary>
    /// Calls into the Windows shell.
    /// </summary>
    public static class WinAPIFunctions
    {
        /// <summary>
        /// Launches an application through its protocol URI with the Windows shell.
        /// </summary>
        /// <param name="uri">Protocol URI, for example aldelor://fullscreen</param>
        /// <param name="appName">Name of the application, for the error</param>
        /// <exception cref="InvalidOperationException">The shell could not launch the URI.</exception>
        public static void LaunchApplication(string uri, string appName)
        {
            try
            {
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Unable to launch {appName} with {uri}: {ex.Message}", ex);
            }
        }
    }
}
