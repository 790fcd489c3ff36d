/*
 * Declares an empty sealed MonoBehaviour that has no fields or behavior.
 */
using UnityEngine;

namespace ElvaTro.UX
{
    public sealed class UXDebuger : MonoBehaviour
    {
        
    }
}
