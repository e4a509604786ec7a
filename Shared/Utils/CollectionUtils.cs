using System;
using System.Collections.Generic;

namespace Shared.Utils
{
    public static class CollectionUtils
    {
        /// <summary>
        /// The first element that matches, or the default of T when none does.
        /// </summary>
        public static T Find<T>(IEnumerable<T> collection, Predicate<T> match)
        {
            foreach (T item in collection)
            {
                if (match(item))
                {
                    return item;
                }
            }
            return default(T);
        }
    }
}
