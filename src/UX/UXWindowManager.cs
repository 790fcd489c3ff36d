/*
 * Runs a list of windows with at most one active at a time. Start waits a frame, hooks each
 * UXButton navigation to select its window, closes the windows one after another, and then selects
 * startElement. Select closes the open windows, finds the entry that matches the given element,
 * records its index and opens it, raising OnExit and OnEntry with the window names. Next and
 * Previous first let the active window's sub-manager step, and move to the neighbouring entry only
 * when it cannot. Hidden closes or reopens the active window without changing the selection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using MackySoft.SerializeReferenceExtensions;
using UnityEngine;
using UnityEngine.Events;

namespace ElvaTro.UX
{
    public class UXWindowManager : MonoBehaviour,INextble
    {
        [Header("Components")]
        [SerializeReference,SubclassSelector]
        public List<IWindowElement> windows = new();
        public UXWindowManager subWindowManager;
        [Header("Settings")]
        public UXElement startElement;
        [Header("Events")]
        public UnityEvent<string> OnEntry = new();
        public UnityEvent<string> OnExit = new();
        [Header("InternalVariables")]
        private List<IWindowElement> activeWindows = new();
        public int index { get; private set; }
        public async void Select(UXElement element)
        {
            // The loop runs over a copy because another Select can run during the awaits and
            // change the list.
            foreach (var openWindow in activeWindows.ToArray())
            {
                await openWindow.Close(_cancellationToken);
                OnExit.Invoke(openWindow.GetName());
            }
            activeWindows.Clear();
            // An element matches an entry by name, by its navigation or by its window; no match
            // leaves window null, index -1 and no window active.
            var window = windows.Find(x => x.GetName() == element.name|| x.Navigation == element || x.Window == element);
            // IndexOf(null) gives -1, so after a failed match Next starts again from windows[0].
            index = windows.IndexOf(window);
            if (window == null)
            {
                activeWindow = null;
                return;
            }
            activeWindows.Add(window);
            activeWindow = window;
            try
            {
                // Open gets no token, unlike the Close calls, which use the destroy token.
                await window.Open();
            }
            catch (Exception)
            {
                Debug.LogWarning(name);
                throw;
            }
            OnEntry.Invoke(window.GetName());
        }
        IWindowElement activeWindow;

        public enum WindowState
        {
            None,Flex,Hidden
        }
        /// <summary>
        /// Set in Awake from the destroy token, so closes still pending are cancelled when this
        /// object is destroyed.
        /// </summary>
        protected CancellationToken _cancellationToken;

        [SerializeField]
        bool hidden = false;
        public bool Hidden
        {
            get
            {
                return hidden;
            }
            set
            {
                hidden = value;
                // Exit and Recovery also write hidden, so calling them directly keeps Hidden in
                // step.
                if (value)
                {
                    Exit();
                }
                else
                {
                    Recovery();
                }
            }
        }

        public void Exit()
        {
            hidden = true;
            // The close is not awaited, and activeWindow stays set so that Recovery can reopen the
            // same window.
            activeWindow?.Close().Forget();
        }

        public void Recovery()
        {
            hidden = false;
            activeWindow?.Open().Forget();
        }

        void Awake()
        {
            _cancellationToken = gameObject.GetCancellationTokenOnDestroy();
        }
        async void Start()
        {
            await UniTask.Yield();
            foreach (var window in windows)
            {
                if (window.Navigation is UXButton button)
                {
                    // foreach gives each iteration its own window variable, so each button selects
                    // its own entry.
                    button.onClick.AddListener(() =>
                    {
                        // Passing Window lets Select match through its x.Window == element test.
                        Select(window.Window);
                    });
                }

                // Windows close one at a time, and Select(startElement) runs only after all of
                // them have closed.
                await window.Close(_cancellationToken);
            }
            Select(startElement);
        }

        public bool Next()
        {
            // The sub-manager test uses Unity object truthiness, which is false when no manager is
            // assigned or it has been destroyed.
            if(activeWindow != null && activeWindow.SubWindowManager && activeWindow.SubWindowManager.Next())
                return true;
            // With three windows, index 1 selects windows[2].Navigation, while index 2 returns
            // false.
            if (windows.Count > index + 1)
            {
                var next = windows[index + 1].Navigation;
                // Select is async void, so Next returns true before the switch has finished.
                Select(next);
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool Previous()
        {
            if(activeWindow != null && activeWindow.SubWindowManager && activeWindow.SubWindowManager.Previous())
                return true;
            // Index 0, or -1 after a failed match, returns false without selecting anything.
            if (index - 1 >= 0)
            {
                var previous = windows[index - 1].Navigation;
                Select(previous);
                return true;
            }

            return false;
        }
    }
}
