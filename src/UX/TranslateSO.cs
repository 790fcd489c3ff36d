using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElvaTro.UX
{
    /// <summary>
    /// Key and text pairs translating the texts shown by the UI.
    /// </summary>
    public class TranslateSO : ScriptableObject
    {
        [Serializable]
        public struct Pair
        {
            public string key;
            public string text;
        }

        public List<Pair> pairs = new();

        /// <summary>
        /// The translation of key; where it has none, key itself when orSelf is set, else null.
        /// </summary>
        public string GetAt(string key, bool orSelf)
        {
            foreach (var pair in pairs)
            {
                if (pair.key == key)
                    return pair.text;
            }
            return orSelf ? key : null;
        }
    }
}
