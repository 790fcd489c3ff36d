/*
 * Pairs a navigation element with a window element and switches them together. Opening disables
 * the navigation and shows the window; closing re-enables the navigation and hides the window.
 * Both methods first switch to the main thread and check the cancellation token. Close logs which
 * half of the pair failed, by name, and rethrows.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ElvaTro.UX
{
    [Serializable]
    [Obsolete]
    public class UXWindowElement : IWindowElement
    {
        [SerializeField]
        protected string name;
        [SerializeField]
        protected UXElement navigation;
        [SerializeField]
        protected UXElement window;
        /// <summary>
        /// Read by UXWindowManager.Next and Previous, which give this nested manager the first
        /// chance to step.
        /// </summary>
        [SerializeField]
        protected UXWindowManager subWindowManager;
        [SerializeField]
        protected bool enabled;
        public UXElement Navigation => navigation;

        public UXElement Window => window;
        public UXWindowManager SubWindowManager => subWindowManager;

        public async Task Close(CancellationToken cancellationToken = default)
        {
            try
            {
                await UniTask.SwitchToMainThread(cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                // Close waits one more frame after the switch, which Open does not do.
                await UniTask.Yield();
                try
                {
                    navigation.GetVisualElement().SetEnabled(true);
                }
                catch (Exception)
                {
                    // The warning text is Chinese for "lost", after the entry's name.
                    Debug.LogWarning("Navgation:" + name + " 已丢失");
                    throw;
                }
                try
                {
                    window.Set(false);
                }
                catch (Exception)
                {
                    Debug.LogWarning("Window:" + name + " 已丢失");
                    throw;
                }
                // enabled is cleared only after both steps succeed, so a failure leaves it as it
                // was.
                enabled = false;
            }
            catch (Exception)
            {
                Debug.LogWarning(name);
                throw;
            }
        }

        public async Task Open(CancellationToken cancellationToken = default)
        {
            await UniTask.SwitchToMainThread(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // Open has no try blocks, so its exceptions reach the caller without a log line.
            navigation.GetVisualElement().SetEnabled(false);
            window.Set(true);
            enabled = true;
        }

        public string GetName()
        {
            return name;
        }
    }
}
