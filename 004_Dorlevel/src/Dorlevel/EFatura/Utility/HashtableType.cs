/*
 * Wraps a non-generic Hashtable behind an object-keyed API, and every member forwards to one
 * private table, so its lookup, duplicate-key and null-key behavior is that of Hashtable.
 */
using System;
using System.Collections;

namespace Dorlevel.EFatura.Utility;

public class HashtableType
{
    #region [ Private Fiels ]

    /// <summary>
    /// Created in the constructor and never replaced, so all members share it.
    /// </summary>
    private Hashtable fHashtable;

    #endregion

    #region [ Public Methods ]

    public HashtableType()
    {
        fHashtable = new Hashtable();
    }

    public Object this[object key]
    {
        get
        {
            return fHashtable[key];
        }
        set
        {
            fHashtable[key] = value;
        }
    }

    public void Add(Object key, Object value)
    {
        fHashtable.Add(key, value);
    }

    public void Clear()
    {
        fHashtable.Clear();
    }

    public object Clone()
    {
        // Returns a shallow copy of the inner Hashtable, not a HashtableType.
        return fHashtable.Clone();
    }

    public bool Contains(Object key)
    {
        return fHashtable.Contains(key);
    }

    public bool ContainsKey(Object key)
    {
        return fHashtable.ContainsKey(key);
    }

    public bool ContainsValue(Object value)
    {
        return fHashtable.ContainsValue(value);
    }

    #endregion
}
