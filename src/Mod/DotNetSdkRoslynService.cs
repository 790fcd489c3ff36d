/*
 * Downloads a zip archive to a temporary file and extracts it into the install folder, replacing
 * whatever was there; uninstalling deletes that folder. Address and folder are read from
 * environment variables on every access, while Install and UnInstall each read Folder once at
 * their start. Progress and outcome go out through static events. Install reports a failure inside
 * its try through OnInstallFailed instead of throwing, and it deletes the temporary file in every
 * case.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ElvaTro.Mod
{
    /// <summary>
    /// Installs the .NET SDK, whose Roslyn compiler builds mods: downloads its zip archive and
    /// extracts it into the install folder. The address and folder are settings, read from the
    /// environment variables ELVATRO_ROSLYN_URL and ELVATRO_ROSLYN_DIR.
    /// </summary>
    public static class DotNetSdkRoslynService
    {
        /// <summary>
        /// Used only when ELVATRO_ROSLYN_URL is unset.
        /// </summary>
        private const string DefaultAddress = "https://builds.dotnet.microsoft.com/dotnet/Sdk/8.0.404/dotnet-sdk-8.0.404-win-x64.zip";
        /// <summary>
        /// One client is shared by every install.
        /// </summary>
        private static readonly HttpClient _client = new();

        public static event Action OnInstall;
        public static event Action OnInstalled;
        public static event Action OnUnInstalled;
        /// <summary>The fraction received, 0 to 1; 1 when the download has ended.</summary>
        public static event Action<float> OnDownloadProgress;
        public static event Action<Exception> OnInstallFailed;

        public static string Address => Environment.GetEnvironmentVariable("ELVATRO_ROSLYN_URL") ?? DefaultAddress;

        public static string Folder => Environment.GetEnvironmentVariable("ELVATRO_ROSLYN_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElvaTro", "dotnet-sdk");

        /// <summary>
        /// An existing but empty folder counts as not installed.
        /// </summary>
        public static bool Installed => Directory.Exists(Folder) && Directory.EnumerateFileSystemEntries(Folder).Any();

        public static async Task Install()
        {
            var archive = Path.GetTempFileName();
            var folder = Folder;
            try
            {
                OnInstall?.Invoke();
                // ResponseHeadersRead lets the body stream in chunks rather than buffer whole, so
                // progress can be reported as data arrives.
                using (var response = await _client.GetAsync(Address, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    // Without a Content-Length header, length is 0, so the check below never
                    // passes and the only progress reported is the final 1.
                    var length = response.Content.Headers.ContentLength ?? 0;
                    await using var source = await response.Content.ReadAsStreamAsync();
                    await using var target = File.Create(archive);
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer)) > 0)
                    {
                        await target.WriteAsync(buffer.AsMemory(0, read));
                        received += read;
                        // Keeps reported fractions below 1 while downloading: 81920 of 163840
                        // bytes reports 0.5, and the chunk that reaches the full length reports
                        // nothing.
                        if (received < length)
                            OnDownloadProgress?.Invoke((float)received / length);
                    }
                }
                OnDownloadProgress?.Invoke(1);
                // ZipFile.ExtractToDirectory throws when a file it would write already exists, so
                // the old install is removed first.
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                ZipFile.ExtractToDirectory(archive, folder);
                OnInstalled?.Invoke();
            }
            catch (Exception e)
            {
                OnInstallFailed?.Invoke(e);
            }
            finally
            {
                // Runs on success and failure alike.
                File.Delete(archive);
            }
        }

        public static async Task UnInstall()
        {
            var folder = Folder;
            // The recursive delete runs on the thread pool, off the caller's thread; OnUnInstalled
            // is raised only once it has finished.
            await Task.Run(() =>
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            });
            OnUnInstalled?.Invoke();
        }
    }
}
