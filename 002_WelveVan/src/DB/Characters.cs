/*
 * Stores character entries, each pairing its lookup key with an Animator model assigned in the
 * inspector.
 */
using UnityEngine;

namespace DB
{
	public class Characters : Database<Character>
	{
	}


    [System.Serializable]
    public class Character : Data
    {
        [SerializeField]
        private Animator model;
        public Animator Model { get { return model; } }
    }
}
