/*
 * Extension helpers for any IList<T>: an in-place shuffle driven by UnityEngine.Random, and a pop
 * that removes and returns the first element.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class IListExtensions
{
    public static void Shuffle<T>(this IList<T> ts)
    {
        int count = ts.Count;
        int last = count - 1;
        int rndIndex;
        T tmpValue;
        for (int i = 0; i < last; ++i)
        {
            // The int overload of Range excludes its maximum, so the swap partner is drawn from i
            // to count-1, including i itself.
            rndIndex = UnityEngine.Random.Range(i, count);
            tmpValue = ts[i];
            ts[i] = ts[rndIndex];
            ts[rndIndex] = tmpValue;
        }
    }

    public static T PopFirstItem<T>(this IList<T> ts)
    {
        if (ts.Count > 0)
        {
            T res = ts[0];
            ts.RemoveAt(0);
            return res;
        }
        // An empty list yields default(T) rather than throwing.
        return default(T);
    }
}
