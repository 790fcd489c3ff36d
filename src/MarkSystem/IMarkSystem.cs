using UnityEngine;

namespace ElvaTro.MarkSystem
{
    /// <summary>
    /// Keeps one on-screen marker per registered object.
    /// </summary>
    public interface IMarkSystem
    {
        void Register(IMarkObject markObject);
        void UnRegister(IMarkObject markObject);
    }

    /// <summary>
    /// An object of the game to be marked; handed in by the game.
    /// </summary>
    public interface IMarkObject
    {
        int Id { get; }
        Vector3 Position { get; }
    }
}
