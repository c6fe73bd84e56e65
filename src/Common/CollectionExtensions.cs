/*
 * Turns any sequence into an ObservableCollection that views can bind to.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cyrenex.Apps.CamlBuilder.Common
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            // Copies the items at this moment; later changes to source are not seen.
            return new ObservableCollection<T>(source);
        }
    }
}
