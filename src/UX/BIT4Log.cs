/*
 * Passes warning messages on to Debug.LogWarning.
 */
using UnityEngine;

namespace ElvaTro.UX
{
    public static class BIT4Log
    {
        public static void Warning(object message)
        {
            Debug.LogWarning(message);
        }
    }
}
