/*
 * Tests the UXDotNetSdkRoslynService panel, which drives the static DotNetSdkRoslynService through
 * its install and uninstall buttons and a fill bar. The constructor points the service at a new
 * temp folder and at a loopback address on a port that was free. It then builds the panel and runs
 * one frame. Serve answers that address with a small zip sent in two halves, and tests that skip
 * Serve get no answer and see a failure instead. StepUntil runs frames until a condition holds or
 * ten seconds pass. Because the service's events are static, each handler is removed after use and
 * the panel is disabled on disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ElvaTro.Mod;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ElvaTro.UX.Tests
{
    public class RoslynTests : SceneTest
    {
        /// <summary>
        /// A random folder for each test instance. The uninstall test expects this whole folder to
        /// be deleted.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly UXDotNetSdkRoslynService panel;
        private readonly Button install, uninstall;
        private readonly VisualElement fill;

        public RoslynTests()
        {
            Environment.SetEnvironmentVariable("ELVATRO_ROSLYN_DIR", folder);
            // The URL must end in sdk.zip, because Serve derives its listener prefix by cutting
            // that name off the service's Address.
            Environment.SetEnvironmentVariable("ELVATRO_ROSLYN_URL", $"http://127.0.0.1:{FreePort()}/sdk.zip");
            var document = Document("<Button name='install-roslyn-button'/><Button name='uninstall-roslyn-button'/><VisualElement name='install-roslyn-fill'/>");
            panel = document.gameObject.AddComponent<UXDotNetSdkRoslynService>();
            Host.Step();
            install = document.rootVisualElement.Q<Button>("install-roslyn-button");
            uninstall = document.rootVisualElement.Q<Button>("uninstall-roslyn-button");
            fill = document.rootVisualElement.Q("install-roslyn-fill");
        }

        public override void Dispose()
        {
            // Disabling comes before base.Dispose. As the last test shows, disabling unhooks the
            // panel from the static service events, so a finished test's panel cannot react to
            // later installs.
            panel.enabled = false;
            base.Dispose();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so that
            // Serve can bind the same port later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Serves a small SDK archive at the address, in two parts.</summary>
        private static HttpListener Serve()
        {
            var archive = new MemoryStream();
            // leaveOpen is true so that the MemoryStream can still be read after the ZipArchive is
            // disposed. Disposing it writes the central directory, so ToArray has to come after
            // both using blocks end.
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("sdk/csc.dll").Open()))
                writer.Write(new string('x', 1000));
            var body = archive.ToArray();
            var server = new HttpListener();
            server.Prefixes.Add(DotNetSdkRoslynService.Address.Replace("sdk.zip", ""));
            server.Start();
            // Only one request is answered. The full ContentLength is sent up front, then half the
            // body, a flush and a 200 ms pause, then the rest, so the download can be observed
            // while it is still partial.
            Task.Run(async () =>
            {
                var response = (await server.GetContextAsync()).Response;
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body.AsMemory(0, body.Length / 2));
                await response.OutputStream.FlushAsync();
                await Task.Delay(200);
                await response.OutputStream.WriteAsync(body.AsMemory(body.Length / 2));
                response.Close();
            });
            return server;
        }

        private static void StepUntil(Func<bool> done)
        {
            // Each pass checks the condition, runs a frame and sleeps 10 ms. A timeout simply
            // returns, and the following asserts then fail.
            for (var deadline = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < deadline; Thread.Sleep(10))
                Host.Step();
        }

        [Fact]
        public void InstallDownloadsWithProgressAndUninstallDeletes()
        {
            // Starting state: "安装" (install), install enabled, uninstall disabled and the fill at
            // zero width.
            Assert.Equal("安装", install.text);
            Assert.True(install.enabledSelf);
            Assert.False(uninstall.enabledSelf);
            Assert.Equal(0, fill.style.width.value.value);

            using var server = Serve();
            var progress = new List<(float, string, float)>();
            // Each progress event records the fraction together with the button text and fill
            // width at that moment.
            void Seen(float p) => progress.Add((p, install.text, fill.style.width.value.value));
            DotNetSdkRoslynService.OnDownloadProgress += Seen;
            install.Click();
            // The click switches the button to "准备中..." and disables both buttons right away,
            // before any frame runs.
            Assert.Equal("准备中...", install.text);
            Assert.False(install.enabledSelf || uninstall.enabledSelf);
            StepUntil(() => install.text == "重新安装");
            DotNetSdkRoslynService.OnDownloadProgress -= Seen;

            var (part, text, width) = progress[0];
            Assert.StartsWith("下载中...", text);
            // The fill width is the fraction times 100, truncated. For example, a fraction of 0.5
            // gives 50.
            Assert.Equal((int)(part * 100), width);
            // The last report is the full fraction with the text changed to "安装中..." and the fill
            // at 100. When the install finishes, the text becomes "重新安装".
            Assert.Equal((1f, "安装中...", 100f), progress[^1]);
            Assert.True(File.Exists(Path.Combine(folder, "sdk", "csc.dll")));
            Assert.True(DotNetSdkRoslynService.Installed);
            Assert.True(install.enabledSelf && uninstall.enabledSelf);

            uninstall.Click();
            // Uninstalling brings the text back to "安装" and removes the whole temp folder.
            StepUntil(() => install.text == "安装");
            Assert.False(Directory.Exists(folder));
            Assert.False(uninstall.enabledSelf);
        }

        [Fact]
        public void AnAddressThatDoesNotAnswerPutsTheErrorInTheTooltip()
        {
            Exception failure = null;
            void Failed(Exception e) => failure = e;
            DotNetSdkRoslynService.OnInstallFailed += Failed;
            // With nothing listening on the port, the download fails. The failure's message must
            // appear as the install button's tooltip, and the panel returns to its starting state.
            install.Click();
            StepUntil(() => failure != null);
            DotNetSdkRoslynService.OnInstallFailed -= Failed;
            Assert.Equal(failure.Message, install.tooltip);
            Assert.False(DotNetSdkRoslynService.Installed);
            Assert.Equal("安装", install.text);
            Assert.True(install.enabledSelf);
        }

        [Fact]
        public void DisablingThePanelRemovesItsHandlers()
        {
            panel.enabled = false;
            var failed = false;
            void Failed(Exception e) => failed = true;
            DotNetSdkRoslynService.OnInstallFailed += Failed;
            // With the panel disabled, the failure still reaches this handler, but the button's
            // text and tooltip stay unchanged.
            _ = DotNetSdkRoslynService.Install();
            StepUntil(() => failed);
            DotNetSdkRoslynService.OnInstallFailed -= Failed;
            Assert.Equal("安装", install.text);
            Assert.Equal("", install.tooltip);
        }
    }
}
