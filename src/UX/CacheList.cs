using System.Collections.Generic;

namespace ElvaTro.UX
{
    /// <summary>
    /// A list whose ValueArray is a snapshot, safe to loop over while the list changes.
    /// </summary>
    public class CacheList<T>
    {
        private readonly List<T> _list = new();
        private T[] _valueArray;

        public T[] ValueArray => _valueArray ??= _list.ToArray();

        public void Add(T item)
        {
            _list.Add(item);
            _valueArray = null;
        }

        public void Remove(T item)
        {
            if (_list.Remove(item))
                _valueArray = null;
        }
    }
}
