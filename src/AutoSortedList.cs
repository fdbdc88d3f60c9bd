/*
 * Keeps a List sorted as items are added. The list acts as its own IComparer by forwarding to the
 * supplied delegate, and Add binary-searches for the slot to insert at.
 */
using System.Collections;
using System.Collections.Generic;

public class AutoSortedList<T> : List<T>, IComparer<T>
{
    public delegate int Comparing(T x, T y);

    private Comparing comparing = null;

    public AutoSortedList(Comparing _comparing)
    {
        this.comparing = _comparing;
    }

    public int Compare(T x, T y)
    {
        return comparing(x, y);
    }

    public void Add(T obj)
    {
        // A match returns its index and the new item goes before it; a miss returns the complement
        // of the next larger element's index, which ~index turns back into that position.
        int index = BinarySearch(obj, this);
        if (index >= 0)
            Insert(index, obj);
        else
            Insert(~index, obj);
    }
}
