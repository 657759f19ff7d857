/*
 * List wrapper that raises CollectionModified after each Add, Insert, Remove, RemoveAt and Clear.
 * These go through both the generic and the non-generic IList members. All storage is delegated to
 * an inner List<T>. The indexer setters replace items without raising the event. Subscribers see
 * the list already changed when they are called.
 */
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Dorlevel.Framework.Types
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NList<T> : IList<T>, System.Collections.IList
        where T : new()
    {
        /// <summary>
        /// Receives the affected item and the kind of change.
        /// </summary>
        [Serializable]
        public delegate void CollectionModifiedHandler(T item, ModificationType mType);

        public enum ModificationType
        {
            Added,
            Inserted,
            Removed,
            Cleared,
        }

        /// <summary>
        /// Subclasses that change fList directly bypass CollectionModified.
        /// </summary>
        protected List<T> fList = new List<T>();


        public virtual int IndexOf(T item)
        {
            return fList.IndexOf(item);
        }

        public virtual void Insert(int index, T item)
        {
            fList.Insert(index, item);

            // Raised only after the insert succeeds; a bad index throws first and no event fires.
            if (CollectionModified.Assigned())
                CollectionModified(item, ModificationType.Inserted);
        }

        public virtual void RemoveAt(int index)
        {
            // The item is read before removal so the handler receives it; a bad index throws here
            // before anything changes.
            T item = fList[index];

            fList.RemoveAt(index);

            if (CollectionModified.Assigned())
                CollectionModified(item, ModificationType.Removed);
        }

        public virtual T this[int index]
        {
            get { return fList[index]; }
            // Replacing an item raises no CollectionModified event.
            set { fList[index] = value; }
        }


        public virtual void Add(T item)
        {
            fList.Add(item);

            if (CollectionModified.Assigned())
                CollectionModified(item, ModificationType.Added);
        }

        public virtual void Clear()
        {
            fList.Clear();

            if (CollectionModified.Assigned())
                CollectionModified(default(T), ModificationType.Cleared);
        }


        public virtual bool Contains(T item)
        {
            return fList.Contains(item);
        }

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            fList.CopyTo(array, arrayIndex);
        }

        [Browsable(false)]
        public virtual int Count
        {
            get { return fList.Count; }
        }

        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        public virtual bool Remove(T item)
        {
            // Removes the first equal item only, and raises the event only when one was found.
            if (!fList.Remove(item))
                return false;

            if (CollectionModified.Assigned())
                CollectionModified(item, ModificationType.Removed);

            return true;
        }

        public event CollectionModifiedHandler CollectionModified;

        public virtual IEnumerator<T> GetEnumerator()
        {
            // The boxed List<T>.Enumerator implements IEnumerator<T>, so the cast always succeeds.
            return (IEnumerator<T>)fList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return fList.GetEnumerator();
        }

        // *********** IList Implementation *************


        public virtual int Add(object value)
        {
             // A value that is not a T makes this cast throw before the list changes.
             fList.Add((T)value);

            if (CollectionModified.Assigned())
                CollectionModified((T)value, ModificationType.Added);

            // Returns the new item's index: adding to a list of 3 makes Count 4 and returns 3.
            return fList.Count - 1;
        }

        public virtual bool Contains(object value)
        {
            // Casts to T, so a value of another type throws InvalidCastException instead of
            // returning false.
            return fList.Contains((T)value);
        }

        public virtual int IndexOf(object value)
        {
            return fList.IndexOf((T)value);
        }

        public virtual void Insert(int index, object value)
        {
            // Same cast rule as Add(object): a non-T value throws before insertion.
            fList.Insert(index, (T)value);

            if (CollectionModified.Assigned())
                CollectionModified((T)value, ModificationType.Inserted);
        }
        
        [Browsable(false)]
        public virtual bool IsFixedSize
        {
            get { return false; }
        }

        public virtual void Remove(object value)
        {
            // Forwards to the generic Remove, so the event fires only when an item was removed.
            Remove((T)value);
        }

        object System.Collections.IList.this[int index]
        {
            get
            {
                // Goes through List<T>'s non-generic indexer, which type-checks values; setting
                // through it raises no event.
                return ((System.Collections.IList)fList)[index];
            }
            set
            {
                ((System.Collections.IList)fList)[index] = value;
            }
        }

        public virtual void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)fList).CopyTo(array, index);
        }
        [Browsable(false)]
        public virtual bool IsSynchronized
        {
            get { return ((System.Collections.ICollection)fList).IsSynchronized; }
        }
        [Browsable(false)]
        public virtual object SyncRoot
        {
            get { return ((System.Collections.ICollection)fList).SyncRoot; }
        }
    }
}
