/*
 * Factory that lets type inference pick TItem when wrapping a list in the framework
 * ReadOnlyCollection; changes to the list show through the wrapper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.Common
{
    public static class ReadOnlyCollection
    {
        public static ReadOnlyCollection<TItem> Create<TItem>(IList<TItem> collection)
        {
            return new ReadOnlyCollection<TItem>(collection);
        }
    }
}
