// Stand-in for the Unity packages UniTask (Cysharp.Threading.Tasks) and SubclassSelector
// (MackySoft.SerializeReferenceExtensions), which no registry here serves. Frames come from Host.Step.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTask
    {
        /// <summary>Resumes at the next frame step.</summary>
        public static FrameAwaitable Yield() => new(false, default);

        /// <summary>Goes on at once on the main thread, else at the next frame step.</summary>
        public static FrameAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new(true, cancellationToken);
    }

    public readonly struct FrameAwaitable : INotifyCompletion
    {
        private readonly bool onMainThreadAtOnce;
        private readonly CancellationToken cancellationToken;

        public FrameAwaitable(bool onMainThreadAtOnce, CancellationToken cancellationToken)
        {
            this.onMainThreadAtOnce = onMainThreadAtOnce;
            this.cancellationToken = cancellationToken;
        }

        public FrameAwaitable GetAwaiter() => this;
        public bool IsCompleted => cancellationToken.IsCancellationRequested || onMainThreadAtOnce && Host.IsMainThread;
        public void OnCompleted(Action continuation) => Host.Post(continuation);
        public void GetResult() => cancellationToken.ThrowIfCancellationRequested();
    }

    public static class UniTaskExtensions
    {
        public static void Forget(this Task task) =>
            task.ContinueWith(t => Debug.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);

        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject) =>
            gameObject.destroySource.Token;
    }
}

namespace MackySoft.SerializeReferenceExtensions
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SubclassSelectorAttribute : Attribute { }
}
