/*
 * Base entry type whose serialized key is what Database lookups match against.
 */
using UnityEngine;

namespace DB {
    [System.Serializable]
    public class Data {
        [SerializeField]
        private string key;
        public string Key { get { return key; } }
    }
}
