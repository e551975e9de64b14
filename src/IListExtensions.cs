/*
 * Adds an in-place Fisher–Yates shuffle to any IList, driven by the given System.Random so a
 * seeded generator repeats the same order.
 */
using System;
using System.Collections.Generic;

 public static class IListExtensions
 {
     public static void Shuffle<T>(this IList<T> ts, System.Random _rnd) 
     {
         var count = ts.Count;
         var last = count - 1;
         for (var i = 0; i < last; ++i) {
             // Next excludes count, so r spans i to count-1 and an element may stay where it is.
             var r = _rnd.Next(i, count);
             var tmp = ts[i];
             ts[i] = ts[r];
             ts[r] = tmp;
         }
     }
}
