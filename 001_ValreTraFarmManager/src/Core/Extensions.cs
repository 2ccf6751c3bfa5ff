/*
 * AddSorted keeps an ordered list ordered as items are added; SplitCamelCase puts spaces between
 * words that are run together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ValreTra.FarmManager.Core
{
    public static class Extensions
    {
        public static void AddSorted<T>(this IList<T> list, T item, IComparer<T> comparer = null) 
        { 
            if (comparer == null)
                comparer = Comparer<T>.Default; 
            
            int i = 0; 
            // Linear scan to the first element not less than item: [1, 3, 3, 5] plus 3 inserts at
            // index 1, before the existing equals.
            while (i < list.Count && comparer.Compare(list[i], item) < 0) 
            { 
                i++; 
            }

            list.Insert(i, item);
        }

        public static string SplitCamelCase(this string text)
        {
            // "HouseABCTotal" becomes "House ABC Total".
            return Regex.Replace(text, @"([a-z](?=[A-Z])|[A-Z](?=[A-Z][a-z]))", "$1 ");
        }
    }
}
