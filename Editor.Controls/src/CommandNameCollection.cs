/*
 * Exposes a list of command names through read-only collection interfaces. Lookups, copies,
 * counting and enumeration all read one private list of objects, and the indexer casts each
 * element to string on the way out.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using Calretec.Documents.Commands;

#endregion

/// <summary>
/// A read-only collection of command names.
/// </summary>
internal sealed class CommandNameCollection : ICommandCollection, ICollection, IEnumerable
{
    private List<object> items = new List<object>();

    public bool Contains(string command)
    {
        return this.items.Contains(command);
    }

    /// <summary>
    /// The cast means the array must be an object[] or a reference-type array that converts to one,
    /// such as string[]; an int[] throws InvalidCastException.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
        this.items.CopyTo((object[])array, index);
    }

    public void CopyTo(string[] array, int index)
    {
        this.items.CopyTo(array, index);
    }

    public IEnumerator GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    public int Count
    {
        get
        {
            return this.items.Count;
        }
    }

    public bool IsSynchronized
    {
        get
        {
            return false;
        }
    }

    public string this[int index]
    {
        get
        {
            return (string)this.items[index];
        }
    }

    public object SyncRoot
    {
        get
        {
            return null;
        }
    }
}
