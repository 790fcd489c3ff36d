/*
 * Base class for the UX tests. Each test gets a fresh Host and has console output captured into
 * log, and Dispose restores the console. Document, Asset and Child build a UIDocument from UXML, a
 * tree asset, and a component on a child GameObject.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

// The frame loop, DI and the Roslyn service are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElvaTro.UX.Tests
{
    /// <summary>A new scene for each test, its log captured.</summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly StringWriter log = new();
        /// <summary>
        /// The console writer is saved before the constructor redirects output, so Dispose can put
        /// it back.
        /// </summary>
        private readonly TextWriter console = Console.Out;

        protected SceneTest()
        {
            Host.Reset();
            Console.SetOut(log);
        }

        public virtual void Dispose() => Console.SetOut(console);

        protected static UIDocument Document(string uxml)
        {
            var document = new GameObject("ui").AddComponent<UIDocument>();
            document.visualTreeAsset = Asset(uxml);
            return document;
        }

        /// <summary>
        /// The xmlns resolves unqualified names like Button in UnityEngine.UIElements, while dotted
        /// names such as ElvaTro.UX.CustomButton are used as they stand.
        /// </summary>
        protected static VisualTreeAsset Asset(string uxml) => new($"<UXML xmlns='UnityEngine.UIElements'>{uxml}</UXML>");

        protected static T Child<T>(Component parent, string name) where T : Component, new()
        {
            var gameObject = new GameObject(name);
            gameObject.transform.parent = parent.transform;
            return gameObject.AddComponent<T>();
        }
    }
}
