/*
 * Lets a scene component switch a UXElement through its Set method.
 */
using UnityEngine;

namespace ElvaTro.UX
{
    public class DebugUXElement : MonoBehaviour
    {
        public UXElement element;
        public void SetActive(bool active)
        {
            element.Set(active);
        }
    }
}
