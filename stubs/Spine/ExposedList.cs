// Stand-in for Spine's ExposedList<T> (spine-csharp): a list whose backing array the callers read as Items.
// Here Items is always exactly Count long, so callers that loop over Items.Length see only real entries.
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        public int Count => Items.Length;

        internal void Add(T item)
        {
            var grown = new T[Items.Length + 1];
            Items.CopyTo(grown, 0);
            grown[Items.Length] = item;
            Items = grown;
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
}
