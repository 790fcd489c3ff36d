using System.Threading;
using System.Threading.Tasks;

namespace ElvaTro.UX
{
    /// <summary>
    /// One entry of a UXWindowManager: its navigation, its window and an optional sub-manager.
    /// </summary>
    public interface IWindowElement
    {
        UXElement Navigation { get; }
        UXElement Window { get; }
        UXWindowManager SubWindowManager { get; }
        Task Open(CancellationToken cancellationToken = default);
        Task Close(CancellationToken cancellationToken = default);
        string GetName();
    }

    /// <summary>
    /// A component under a UXWindow, switched along with the window.
    /// </summary>
    public interface IWindowComponent
    {
        void SetActive(bool active);
    }

    public interface INextble
    {
        bool Next();
        bool Previous();
    }
}
