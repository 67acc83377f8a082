/*
 * Removes each element that matches a predicate from a collection and returns how many were
 * removed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velneria.Jukebox.Extensions
{
    public static class CollectionExtensions
    {
        public static int Remove<T>(this ICollection<T> collection, System.Func<T, bool> condition)
        {
            // The matches are copied into a list first, because removing from a List<T> while
            // Where is still enumerating it would throw.
            var itemsToRemove = collection.Where(condition).ToList();

            foreach (var itemToRemove in itemsToRemove)
            {
                collection.Remove(itemToRemove);
            }

            return itemsToRemove.Count;
        }
    }
}
