// Stand-in for the outside tool library: items kept by their id, in the order added.
using System.Collections.Generic;

namespace rage.ToolLib.Repository
{
    public interface IRepositoryItem<TKey>
    {
        TKey Id { get; }
    }

    public interface IRepository<TKey, TItem> where TItem : IRepositoryItem<TKey>
    {
        IEnumerable<TItem> Items { get; }

        void Add(TItem item);
        bool TryGetItem(TKey key, out TItem item);
    }

    public class Repository<TKey, TItem> : IRepository<TKey, TItem> where TItem : IRepositoryItem<TKey>
    {
        private readonly List<TItem> m_items = new List<TItem>();
        private readonly Dictionary<TKey, TItem> m_lookup = new Dictionary<TKey, TItem>();

        public IEnumerable<TItem> Items
        {
            get { return m_items; }
        }

        public void Add(TItem item)
        {
            m_lookup.Add(item.Id, item);
            m_items.Add(item);
        }

        public bool TryGetItem(TKey key, out TItem item)
        {
            return m_lookup.TryGetValue(key, out item);
        }
    }
}
