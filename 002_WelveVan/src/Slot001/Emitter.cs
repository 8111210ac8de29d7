/*
 * Switches every child sprite renderer, including inactive ones, between a normal and a glow
 * sprite whenever IsGlow is set.
 */
using UnityEngine;

namespace Slot001
{
    public class Emitter : MonoBehaviour
    {
        public Sprite NormalSprite;
        public Sprite GlowSprite;

        private bool _isGlow;

        public bool IsGlow
        {
            get { return _isGlow; }
            set
            {
                _isGlow = value;

                // Setting the same value again still rewrites every renderer.
                for(int i = 0; i < _spriteRenderer.Length; i++)
                {
                    if (_isGlow)
                    {
                        _spriteRenderer[i].sprite = GlowSprite;
                    }
                    else
                    {
                        _spriteRenderer[i].sprite = NormalSprite;
                    }
                }
            }
        }

        private SpriteRenderer[] _spriteRenderer;

        private void Awake()
        {
            // The renderers are cached before the normal sprite is forced, because the setter
            // loops over this array.
            _spriteRenderer = GetComponentsInChildren<SpriteRenderer>(true);
            IsGlow = false;
        }
    }
}
