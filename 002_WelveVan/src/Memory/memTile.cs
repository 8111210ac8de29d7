/*
 * Holds one memory tile's state: find marks it as a target this round and isActive marks it as
 * already tapped. The controller sets both flags and swaps its sprite.
 */
using UnityEngine;

namespace Memory
{
    public class memTile : MonoBehaviour
    {
        SpriteRenderer sr;
        public bool isActive;
        public bool find;

        ParticleSystem glowEffect;

        void Awake()
        {
            // The glow is the first child's particle system. PlayParticle stops it if it is
            // running, so each call restarts the burst.
            glowEffect = transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
            sr = GetComponent<SpriteRenderer>();
        }

        public void PlayParticle()
        {
            if (glowEffect.isPlaying)
            {
                glowEffect.Stop();
            }
            glowEffect.Play();
        }

        public void SetSprite(Sprite s)
        {
            sr.sprite = s;
        }

        void Update()
        {
        }

    }
}
