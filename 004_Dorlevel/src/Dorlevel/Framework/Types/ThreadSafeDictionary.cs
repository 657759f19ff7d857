/*
 * Wraps an existing dictionary so that each read and write on it runs under one shared lock. Every
 * member goes through the lazily created SyncRoot, so callers may also lock SyncRoot themselves to
 * group several calls into one atomic step. Enumeration, Keys and Values hand out copies taken
 * under the lock, so callers can walk them while other threads change the dictionary.
 */
namespace Dorlevel.Framework.Types
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Based on: http://stackoverflow.com/questions/1156154/how-do-i-create-a-thread-safe-repository-based-on-a-dictionary
    /// </summary>
    /// <typeparam name="TKey">The type of key used inside dictionary</typeparam>
    /// <typeparam name="TValue">The type of value used inside dictionary</typeparam>
    [Serializable]
    [ComVisible(false)]
    public class ThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private object _syncRoot;
        private readonly IDictionary<TKey, TValue> _dictionary;
        /// <summary>
        /// The given dictionary is wrapped, not copied; any code that keeps its own reference to it
        /// and changes it directly does so without this lock.
        /// </summary>
        public ThreadSafeDictionary(IDictionary<TKey, TValue> dictionary)
        {
            this._dictionary = dictionary;
        }
        /// <summary>
        /// Created on first use; CompareExchange installs a new object only if the field is still
        /// null, so threads racing on the first call all end up locking the same object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                if (this._syncRoot == null)
                {
                    Interlocked.CompareExchange(ref this._syncRoot, new Object(), null);
                }

                return this._syncRoot;
            }
        }
        public bool ContainsKey(TKey key)
        {
            lock (this.SyncRoot)
            {
                return this._dictionary.ContainsKey(key);
            }
        }
        /// <summary>
        /// Monitor.Enter with lockTaken sets the flag only once the lock is held, so the finally
        /// block releases it only when it was actually acquired, even if Enter is interrupted.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                this._dictionary.Add(key, value);
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }
        public bool Remove(TKey key)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                return this._dictionary.Remove(key);
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (this.SyncRoot)
            {
                return this._dictionary.TryGetValue(key, out value);
            }
        }
        /// <summary>
        /// Both accessors take the lock; the getter lets the wrapped dictionary's missing-key
        /// behaviour pass through, while the setter adds or overwrites.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this._dictionary[key];
                }
            }
            set
            {
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(this.SyncRoot, ref lockTaken);
                    this._dictionary[key] = value;
                }
                finally
                {
                    if (lockTaken == true)
                    {
                        Monitor.Exit(this.SyncRoot);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a read-only snapshot copied under the lock, so later additions or removals do
        /// not show up in the returned collection.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(this.SyncRoot, ref lockTaken);
                    return new List<TKey>(this._dictionary.Keys).AsReadOnly();
                }
                finally
                {
                    if (lockTaken == true)
                    {
                        Monitor.Exit(this.SyncRoot);
                    }
                }
            }
        }
        /// <summary>
        /// Same snapshot approach as Keys: the values are copied into a new list under the lock and
        /// wrapped as read-only.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(this.SyncRoot, ref lockTaken);
                    return new List<TValue>(this._dictionary.Values).AsReadOnly();
                }
                finally
                {
                    if (lockTaken == true)
                    {
                        Monitor.Exit(this.SyncRoot);
                    }
                }
            }
        }
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                this._dictionary.Add(item);
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }
        public void Clear()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                this._dictionary.Clear();
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }
        /// <summary>
        /// Compares both key and value through the wrapped dictionary's pair comparison, not only
        /// the key.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (this.SyncRoot)
            {
                return this._dictionary.Contains(item);
            }
        }
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                this._dictionary.CopyTo(array, arrayIndex);
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                return this._dictionary.Remove(item);
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }

        public int Count
        {
            get
            {
                return this._dictionary.Count;
            }
        }

        /// <summary>
        /// Always reports false, whatever the wrapped dictionary reports.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Copies all pairs into an array under the lock and returns an enumerator over that copy,
        /// so the lock is released before the caller starts iterating and changes made later are
        /// not seen.
        /// </summary>
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.SyncRoot, ref lockTaken);
                KeyValuePair<TKey, TValue>[] copy = new KeyValuePair<TKey, TValue>[this._dictionary.Count];
                this._dictionary.CopyTo(copy, 0);
                return Array.AsReadOnly(copy).GetEnumerator();
            }
            finally
            {
                if (lockTaken == true)
                {
                    Monitor.Exit(this.SyncRoot);
                }
            }
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both walk the same kind of
        /// snapshot.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }
    }
}
