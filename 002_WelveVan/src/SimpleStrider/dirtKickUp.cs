using UnityEngine;

namespace SimpleStrider
{
    /// <summary>
    /// This is a VERY simple component. When the collider of this object collides with some
    /// other collider, the child particle effect is played.
    /// </summary>
    public class dirtKickUp : MonoBehaviour
    {
        /// <summary>
        /// References the particle system.
        /// </summary>
        private ParticleSystem dirt;

        /// <summary>
        /// The start logic finds the child of this object by the name
        /// of "ShoeDirt" and gets its particle system.
        /// </summary>
        private void Start()
        {
            // Needs a child named exactly "ShoeDirt" carrying a ParticleSystem, or every collision
            // throws.
            dirt = transform.Find("ShoeDirt").gameObject.GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// When a collision starts, the particle effect is played.
        /// </summary>
        /// <param name="col"></param>
        private void OnCollisionEnter2D(Collision2D col)
        {
            // Plays on every new contact, so each footfall restarts the dust effect.
            dirt.Play();
        }

        private void OnCollisionStay2D(Collision2D col)
        {

        }

        private void Update()
        {

        }
    }
}
