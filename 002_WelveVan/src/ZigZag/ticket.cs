/*
 * Controls a collectible ticket's sprite, glow and collider. Deactivate and Explode both hide it
 * and disable the collider so the player can't trigger it, Activate restores all three, and
 * Explode also starts the explosion effect.
 */
using UnityEngine;

namespace ZigZag
{
    public class ticket : MonoBehaviour
    {
        public bool activated = false;
        private SpriteRenderer spriteRenderer;
        private GameObject glow;
        private AutoActiveParticle explosion;
        private ParticleSystem exp;

        private Collider col;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            glow = transform.Find("TicketGlow").gameObject;
            explosion = transform.Find("TicketExplosion").gameObject.GetComponent<AutoActiveParticle>();
            col = GetComponent<Collider>();
        }

        public void Deactivate()
        {
            spriteRenderer.enabled = false;
            col.enabled = false;
            glow.SetActive(false);
        }

        public void Activate()
        {
            spriteRenderer.enabled = true;
            col.enabled = true;
            glow.SetActive(true);
        }

        public void Explode()
        {
            // Disabling the collider first means a ticket already collected can't be hit again
            // before it is reactivated.
            col.enabled = false;
            spriteRenderer.enabled = false;
            glow.SetActive(false);
            explosion.ToggleParticle(true);
        }
    }
}
