using System;
using System.Collections.Generic;
using System.Linq;

namespace Velneria.Jukebox.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Returns the index of the last element matching selector, or -1 when none match or the
        /// list is empty.
        /// </summary>
        public static int FindLastIndex<T>(this IList<T> list, Func<T, bool> selector)
        {
            var items = list
                .Select((item, index) => new Tuple<T, int>(item, index))
                .Where(tuple => selector(tuple.Item1));

            // Any and Last each enumerate the query, so selector may run twice per element.
            if (items.Any())
            {
                return items.Last().Item2;
            }

            return -1;
        }

        /// <summary>
        /// Inserts an item into a list in sorted order.
        /// </summary>
        /// <param name="list">The list that we're inserting into.</param>
        /// <param name="item">The item that we're inserting.</param>
        /// <param name="comparer">A comparer to use to figure out the item ordering.</param>
        /// <typeparam name="T">The type of item in the list.</typeparam>
        public static void AddSorted<T>(this IList<T> list, T item, IComparer<T> comparer = null)
        {
            if (comparer == null)
            {
                comparer = Comparer<T>.Default;
            }

            int i = 0;
            // The scan stops at the first element not less than item, so a new item goes before
            // its equals. Inserting 3 into [1,3,5] uses index 1. The list must already be sorted.
            while (i < list.Count && comparer.Compare(list[i], item) < 0)
            {
                i += 1;
            }
            list.Insert(i, item);
        }

        /// <summary>
        /// Shuffles an existing IList
        /// </summary>
        /// <typeparam name="T">List type</typeparam>
        /// <param name="list">List to be shuffled.</param>
        /// <param name="random">The <see cref="Random" /> implementation used to shuffle list.</param>
        public static void Shuffle<T>(this IList<T> list, Random random)
        {
            // Fisher-Yates: Next(n + 1) returns 0..n, so k may equal n and leave that slot in
            // place. Lists with fewer than two items are left unchanged.
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
