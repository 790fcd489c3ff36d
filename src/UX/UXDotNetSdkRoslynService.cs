/*
 * Mirrors the install state of DotNetSdkRoslynService in an install button, an uninstall button
 * and a fill bar. The component subscribes to the service's static events while enabled and
 * unsubscribes when disabled, so a disabled panel gets no updates. Start sets the first state from
 * Installed and wires the buttons to start install or uninstall. Each event handler rewrites
 * button text, enabled state and fill width, so the panel shows preparing, downloading,
 * installing, installed or not installed.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;
using ElvaTro.Mod;

namespace ElvaTro.UX
{

    public class UXDotNetSdkRoslynService : MonoBehaviour
    {
        [UXBindPath("install-roslyn-button")]
        Button _installButton;
        [UXBindPath("uninstall-roslyn-button")]
        Button _uninstallButton;
        [UXBindPath("install-roslyn-fill")]
        VisualElement _installFill;
        void OnEnable()
        {

            DotNetSdkRoslynService.OnInstall += _OnInstall;
            DotNetSdkRoslynService.OnInstalled += _OnInstalled;
            DotNetSdkRoslynService.OnUnInstalled += _OnUnInstalled;
            DotNetSdkRoslynService.OnDownloadProgress += _OnDownloadProgress;
            DotNetSdkRoslynService.OnInstallFailed += _OnInstallFailed;
        }

     
        void OnDisable()
        {

            DotNetSdkRoslynService.OnInstall -= _OnInstall;
            DotNetSdkRoslynService.OnInstalled -= _OnInstalled;
            DotNetSdkRoslynService.OnUnInstalled -= _OnUnInstalled;
            DotNetSdkRoslynService.OnDownloadProgress -= _OnDownloadProgress;
            DotNetSdkRoslynService.OnInstallFailed -= _OnInstallFailed;
        }
        void Start()
        {
            // The UXBindPath fields are used only after this call, both in the state setup below
            // and in the button wiring.
            this.Inject();
            if (DotNetSdkRoslynService.Installed)
            {
                _OnInstalled();
            }
            else
            {
                _OnUnInstalled();

            }
            _installButton.clicked += () =>
            {
                // Forget discards the returned UniTask, so the click handler returns at once, and
                // any result reaches this panel only through the subscribed handlers.
                DotNetSdkRoslynService.Install().Forget();
            };
            _uninstallButton.clicked += () =>
            {
                // Only the uninstall button is disabled here, and the state of the install button
                // is left unchanged.
                _uninstallButton.SetEnabled(false);
                DotNetSdkRoslynService.UnInstall().Forget();
            };
        }

        private void _OnInstall()
        {
            // The button texts are Chinese UI strings, and this one reads "preparing".
            _installButton.text = "准备中...";
            _installButton.SetEnabled(false);
            _uninstallButton.SetEnabled(false);
        }

        private void _OnUnInstalled()
        {
            _installButton.text = "安装";

            _uninstallButton.SetEnabled(false);
            _installButton.SetEnabled(true);
            // Both resting states reset the fill to zero width, which hides any leftover download
            // progress.
            _installFill.style.width = new StyleLength(Length.Percent(0));
        }

        private void _OnInstalled()
        {
            _installButton.text = "重新安装";
            _installButton.SetEnabled(true);
            _uninstallButton.SetEnabled(true);
            _installFill.style.width = new StyleLength(Length.Percent(0));
        }

        private void _OnDownloadProgress(float progress)
        {
            // Progress is a fraction. At 1 or above the text switches to the installing message.
            // Below 1, the P format shows a percentage, so 0.425 reads as about 42.50%, with the
            // exact form depending on culture.
            if (progress >= 1)
            {
                _installButton.text = "安装中...";
            }
            else
            {
                _installButton.text = $"下载中...{progress:P}";
            }
            // The cast truncates, so 0.425 gives 42% and the fill moves in whole-percent steps.
            _installFill.style.width = new StyleLength(Length.Percent((int)(progress*100)));
        }

        private void _OnInstallFailed(Exception e)
        {
            // A failure sets the tooltip and gives the buttons back the state of the current install.
            _installButton.tooltip = e.Message;
            if (DotNetSdkRoslynService.Installed)
            {
                _OnInstalled();
            }
            else
            {
                _OnUnInstalled();
            }
        }
    }
}
