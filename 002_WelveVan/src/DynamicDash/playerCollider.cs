/*
 * Shows the ship model and colours its trail particles for the current character, and turns
 * trigger contacts into either a ticket pickup or a single crash that hides the ship, spawns an
 * explosion and calls the player's Crashed. The colour is checked every frame, so a character
 * change recolours the particles.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

namespace DynamicDash
{
    public class playerCollider : MonoBehaviour
    {
        private player p;
        private bool alreadyCrashed = false;

        public GameObject explosionPrefab;
        private Transform model;
        private MeshRenderer _renderer;

        /// <summary>
        /// Indexed by (int)PlayerProfile.currentCharacter, so both arrays need an entry for every
        /// character value.
        /// </summary>
        public Color[] particleColor = new Color[11];
        public Material[] characterMaterials = new Material[11];
        public ParticleSystem[] particles = new ParticleSystem[3];
        private Color _currentColor;

        void Start()
        {
            p = GetComponent<player>();

            model = transform.Find("Spaceship");
            _renderer = model.GetComponent<MeshRenderer>();
            ResetCharacter();
        }

        public void ResetCharacter()
        {
        	Debug.Log ("RESET CHARACTER");
            _renderer.enabled = true;
            // The materials array is copied, edited and assigned back, because changing the
            // returned array alone leaves the renderer unchanged.
            Material[] mats = _renderer.materials;
            mats[0] = characterMaterials[(int)PlayerProfile.currentCharacter];
            _renderer.materials = mats;
            alreadyCrashed = false;

            _currentColor = particleColor[(int)PlayerProfile.currentCharacter];
            // Particles are restarted because a crash stops and clears them.
            for (int e = 0; e < particles.Length; e++)
            {
                particles[e].Play();
                var main = particles[e].main;
                main.startColor = _currentColor;
            }
        }

        void CollisionLogic(Collider c)
        {
            // Tickets are tested first, so touching one never counts as a crash.
            if (c.gameObject.GetComponent<ticket>() != null)
            {
                //Struck a ticket
                c.gameObject.GetComponent<ticket>().Struck();
            }
            else if (!alreadyCrashed)
            {
                // Reached only on the first barrier contact since ResetCharacter cleared
                // alreadyCrashed, so a second contact spawns no second explosion and no second
                // Crashed call.
                if (_currentColor != particleColor[(int)PlayerProfile.currentCharacter])
                {
                    _currentColor = particleColor[(int)PlayerProfile.currentCharacter];
                }

                //Struck a barrier
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                    particles[i].Clear();
                    var main = particles[i].main;
                    main.startColor = _currentColor;
                }

                _renderer.enabled = false;
                Instantiate(explosionPrefab, model.position, Quaternion.identity);
                alreadyCrashed = true;
                p.Crashed();
            }
        }

        void UpdateParticle() {
            // Writes the particle colour only when the character's colour differs from the cached
            // one.
            if (_currentColor != particleColor[(int)PlayerProfile.currentCharacter])
            {
                _currentColor = particleColor[(int)PlayerProfile.currentCharacter];
                for (int i = 0; i < particles.Length; i++)
                {
                    var main = particles[i].main;
                    main.startColor = _currentColor;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            UpdateParticle();
        }

        void OnTriggerEnter(Collider c)
        {
            CollisionLogic(c);
        }
    }
}
