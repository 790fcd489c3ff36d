/*
 * Declares a single Get returning a value of type T.
 */
namespace ElvaTro.UX
{
    public interface IProvider<T>
    {
        T Get();
    }
}
