// Stand-in for Prism 5 (Microsoft.Practices.Prism): IModule, IEventAggregator and the collection helper the module calls.
using System.Collections.Generic;

namespace Microsoft.Practices.Prism
{
    public static class CollectionExtensions
    {
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// Prism's IEventAggregator offers GetEvent; this stub's interface declares nothing.
    /// </summary>
    public interface IEventAggregator
    {
    }

    public class EventAggregator : IEventAggregator
    {
    }
}
