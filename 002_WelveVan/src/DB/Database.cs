/*
 * Keeps a serialized list of entries and reads them by key, by index or at random.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace DB
{
    public class Database<T> : Singleton<Database<T>> where T : Data
    {
        [SerializeField]
        private List<T> entries;
        public List<T> Entries
        {
            get { return entries; }
        }
        public int Count { get { return entries.Count(); } }

        public T Get(string key)
        {
            // Returns null when no key matches; throws if several entries share the key.
            return entries.SingleOrDefault(m => m.Key == key);
        }
        public T Get(int index)
        {
            return entries[index];
        }

        public T GetRandom()
        {
            // Sorts on a random value drawn per entry; throws on an empty list.
            return entries.OrderBy(e => Random.value).First();
        }
    }
}
