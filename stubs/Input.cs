// Stand-in for Unity's Input System package (UnityEngine.InputSystem) and its EventSystem
// (UnityEngine.EventSystems): the pointer as Host.SetPointer leaves it, no devices.
namespace UnityEngine.InputSystem
{
    public sealed class Mouse
    {
        public static Mouse current { get; internal set; }
        public Vector2Control position { get; } = new();
    }

    public sealed class Vector2Control
    {
        public Vector2 value;
        public Vector2 ReadValue() => value;
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem
    {
        public static EventSystem current { get; internal set; } = new();
        internal bool pointerOverGameObject;
        public bool IsPointerOverGameObject() => pointerOverGameObject;
    }
}
