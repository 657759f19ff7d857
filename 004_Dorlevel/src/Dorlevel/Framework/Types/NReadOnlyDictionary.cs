/*
 * Dictionary wrapper that keeps a reference to a source dictionary rather than copying it. Changes
 * to the source show through. Add, Remove and Clear through the dictionary interfaces throw
 * NotSupportedException. In the base class the indexer setter still writes through to the source.
 * The derived NReadOnlyDictionary overrides that setter to throw, so nothing can be changed
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlevel.Framework.Types
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NReadOnlyKeyDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Same object that was passed in, not a copy.
        /// </summary>
        private IDictionary<TKey, TValue> _dictionary;
        public NReadOnlyKeyDictionary(IDictionary<TKey, TValue> source)
        {
            _dictionary = source;
        }

        /// <summary>
        /// Writes straight into the source; on a Dictionary&lt;TKey,TValue&gt; source this also
        /// adds a key that is missing.
        /// </summary>
        public virtual TValue this[TKey key] { get { return _dictionary[key]; } set { _dictionary[key] = value; } }
        /// <summary>
        /// Keys and Values copy into a new list on every call. The result is a snapshot that later
        /// source changes do not update.
        /// </summary>
        public ICollection<TKey> Keys { get { return new System.Collections.ObjectModel.ReadOnlyCollection<TKey>(new List<TKey>(_dictionary.Keys)); } }
        public ICollection<TValue> Values { get { return new System.Collections.ObjectModel.ReadOnlyCollection<TValue>(new List<TValue>(_dictionary.Values)); } }

        public System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The iterator reads the live source, so a Dictionary source changed during
            // enumeration makes the loop throw.
            foreach (KeyValuePair<TKey, TValue> keyValuePair in _dictionary)
                yield return keyValuePair;
        }

        public int Count { get { return _dictionary.Count; } }
        public bool ContainsKey(TKey key) { return _dictionary.ContainsKey(key); }
        public bool TryGetValue(TKey key, out TValue value) { return _dictionary.TryGetValue(key, out value); }
        /// <summary>
        /// Reports true even though the base indexer setter can write.
        /// </summary>
        public bool IsReadOnly { get { return true; } }

        #region Not supported methods
        /// <summary>
        /// Forwards to the virtual indexer, so the derived override that throws applies through
        /// IDictionary as well.
        /// </summary>
        TValue IDictionary<TKey, TValue>.this[TKey key] { get { return this[key]; } set { this[key] = value; } }

        /// <summary>
        /// Every mutation through the interfaces throws; the compiler binds them only when the
        /// object is used as IDictionary or ICollection.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { throw new NotSupportedException(); }
        bool IDictionary<TKey, TValue>.Remove(TKey key) { throw new NotSupportedException(); }
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { throw new NotSupportedException(); }
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { throw new NotSupportedException(); }
        void ICollection<KeyValuePair<TKey, TValue>>.Clear() { throw new NotSupportedException(); }
        #endregion

        public bool Contains(KeyValuePair<TKey, TValue> item) { return _dictionary.Contains(item); }
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _dictionary.CopyTo(array, arrayIndex);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class NReadOnlyDictionary<TKey, TValue> : NReadOnlyKeyDictionary<TKey, TValue>
    {
        public NReadOnlyDictionary(IDictionary<TKey, TValue> source) : base(source) { }
        /// <summary>
        /// Reads pass through; any write throws NotSupportedException.
        /// </summary>
        public override TValue this[TKey key] { get { return base[key]; } set { throw new NotSupportedException(); } }
    }
}
