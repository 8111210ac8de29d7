/*
 * Keeps one lazily found or created manager that shows and hides the line Emitter children under
 * it and chooses which of them glow.
 */
using UnityEngine;

namespace Slot001
{
    public class EmitterManager : MonoBehaviour
    {
        private static EmitterManager _instance;

        private Emitter[] _emitters;

        public static EmitterManager Instance
        {
            get
            {
                // Falls back to a new empty GameObject when none exists in the scene; that object
                // has no Emitter children, so its methods affect nothing.
                if(_instance == null)
                {
                    _instance = FindObjectOfType<EmitterManager>();
                    if(_instance == null)
                    {
                        GameObject go = new GameObject("EmitterManager");
                        _instance = go.AddComponent<EmitterManager>();
                    }
                }
                return _instance;
            }
        }

        private void Awake()
        {
            // Includes inactive children, so emitters that start hidden are still found; line
            // numbers are positions in this hierarchy order.
            _emitters = GetComponentsInChildren<Emitter>(true);
        }

        public void ShowLineAt(int line = -1)
        {
            for (int i = 0; i < _emitters.Length; ++i)
            {
                _emitters[i].gameObject.SetActive(true);
                // Only the matching emitter glows; the default -1 matches none and shows every
                // line unlit.
                if (i == line)
                {
                    _emitters[i].IsGlow = true;
                }
                else
                {
                    _emitters[i].IsGlow = false;
                }
            }
        }

        public void ShowAllLines()
        {
            for (int i = 0; i < _emitters.Length; ++i)
            {
                _emitters[i].gameObject.SetActive(true);
                _emitters[i].IsGlow = true;
            }
        }

        public void HideAllLines()
        {
            for (int i = 0; i < _emitters.Length; ++i)
            {
                // IsGlow is cleared only on emitters still active in the hierarchy, and then every
                // emitter is deactivated.
                if (_emitters[i].gameObject.activeInHierarchy)
                {
                    _emitters[i].IsGlow = false;
                }
                _emitters[i].gameObject.SetActive(false);
            }
        }
    }
}
