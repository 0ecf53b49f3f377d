using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Helper class for using collections
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// Determines whether the collection is null or contains no elements.
        /// </summary>
        /// <param name="collection">The IEnumerable to test.</param>
        /// <returns>
        /// 	<c>true</c> if the IEnumerable is null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmpty(ICollection collection)
        {
            // True for null as well as for zero elements.
            return (collection == null || collection.Count == 0);
        }

        /// <summary>
        /// Determines whether the collection is null or contains no elements.
        /// </summary>
        /// <param name="collection">The IEnumerable to test.</param>
        /// <returns>
        /// 	<c>true</c> if the IEnumerable is null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmpty<T>(IEnumerable<T> collection)
        {
            // Count() walks the whole sequence when it is not a collection, and a deferred query
            // is executed to answer this call.
            return (collection == null || collection.Count() == 0);
        }

        /// <summary>
        /// Determines whether the collection is null or contains no elements.
        /// </summary>
        /// <param name="collection">The IList to test.</param>
        /// <returns>
        /// 	<c>true</c> if the IList is null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmptyIList(this IList collection)
        {
            // An extension method, so it can be called on a null reference without throwing.
            return (collection == null || collection.Count == 0);
        }

        /// <summary>
        /// Determines whether the collection is null or contains no elements.
        /// </summary>
        /// <param name="collection">The ICollection to test.</param>
        /// <returns>
        /// 	<c>true</c> if the ICollection is null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmpty<T>(ICollection<T> collection)
        {
            return (collection == null || collection.Count == 0);
        }

        /// <summary>
        /// Determines whether the dictionary is empty.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>
        /// 	<c>true</c> if the dictionary is empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEmpty(IDictionary dictionary)
        {
            // Despite the name, null also counts as empty.
            return (dictionary == null || dictionary.Count == 0);
        }
    }
}
