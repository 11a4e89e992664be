// Plain stand-in for Squirrel.Windows' UpdateManager (the PDV's self-updater): it finds no release to apply,
// reports the running program's version as the installed one and restarts the program when asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Squirrel
{
    /// <summary>
    /// DownloadReleases ignores its argument and ApplyReleases returns the running program's base
    /// directory, whereas Squirrel.Windows downloads the release packages and returns the path of
    /// the newly installed version.
    /// </summary>
    public class SemanticVersion
    {
        public SemanticVersion(Version version)
        {
            Version = version;
        }

        public Version Version { get; }

        public override string ToString()
        {
            return Version.ToString();
        }
    }

    public class ReleaseEntry
    {
        public SemanticVersion Version { get; set; }
    }

    public class UpdateInfo
    {
        public List<ReleaseEntry> ReleasesToApply { get; } = new List<ReleaseEntry>();
    }

    public class UpdateManager : IDisposable
    {
        public UpdateManager(string urlOrPath, string applicationName)
        {
            UrlOrPath = urlOrPath;
            ApplicationName = applicationName;
        }

        public string UrlOrPath { get; }
        public string ApplicationName { get; }

        public Task<UpdateInfo> CheckForUpdate()
        {
            return Task.FromResult(new UpdateInfo());
        }

        public Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload)
        {
            return Task.FromResult(0);
        }

        public Task<string> ApplyReleases(UpdateInfo updateInfo)
        {
            return Task.FromResult(AppDomain.CurrentDomain.BaseDirectory);
        }

        public SemanticVersion CurrentlyInstalledVersion()
        {
            return new SemanticVersion((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version);
        }

        public static void RestartApp()
        {
            System.Windows.Forms.Application.Restart();
        }

        public void Dispose()
        {
        }
    }
}
