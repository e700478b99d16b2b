// Stand-in for the Windows runtime launcher (Windows.System.Launcher), which exists only on
// Windows 10. Windows' protocol registry can't be had here: a URI scheme counts as installed when
// it is listed, comma separated, in the environment variable LAUNCHER_SCHEMES.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri
    }

    public enum LaunchQuerySupportStatus
    {
        Available,
        NotSupported
    }

    /// <summary>
    /// Launches and queries apps by URI.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// Tells whether an installed app handles the URI's scheme.
        /// </summary>
        public static Task<LaunchQuerySupportStatus> QueryUriSupportAsync(Uri uri, LaunchQuerySupportType launchQuerySupportType)
        {
            var schemes = (Environment.GetEnvironmentVariable("LAUNCHER_SCHEMES") ?? "").Split(',').Select(x => x.Trim());
            var installed = schemes.Contains(uri.Scheme, StringComparer.OrdinalIgnoreCase);
            return Task.FromResult(installed ? LaunchQuerySupportStatus.Available : LaunchQuerySupportStatus.NotSupported);
        }
    }
}
