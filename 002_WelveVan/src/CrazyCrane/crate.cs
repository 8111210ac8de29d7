/*
 * Runs one physics crate. On wake it indexes its skin children and its three particle children.
 * SelectType shows one random skin and re-arms the landing effect, so the next collision plays a
 * landing burst. Explode hides the skin and leaves an explosion burst behind. Effects are moved to
 * the crate and then unparented so they stay put while the crate moves, and PutBackParticles
 * re-attaches them. Update pulls the body toward addForceTowards each frame while it is set.
 */
using UnityEngine;

namespace CrazyCrane
{
    public class crate : MonoBehaviour
    {
        public Transform addForceTowards;
        public float forceAmount = 100f;
        int activeSkin;
        GameObject[] crateSkins;
        private ParticleSystem landingParticles;
        private ParticleSystem explosionParticles;
        private ParticleSystem hoverParticles;
        private bool landingEnabled = true;
        private int ticketIndex;
        private Rigidbody _rigidbody;

        void Awake()
        {
            // Only the first childCount minus four children are scanned, so the skin children must
            // come before the four named effect children; with seven children, indices 0 to 2 are
            // skins.
            crateSkins = new GameObject[transform.childCount - 4];
            for (int i = 0; i < crateSkins.Length; i++)
            {
                if (transform.GetChild(i).name != "LandingParticles" &&
                    transform.GetChild(i).name != "ExplosionParticles" &&
                    transform.GetChild(i).name != "HoverParticles" && transform.GetChild(i).name != "TicketAnimation")
                {
                    crateSkins[i] = transform.GetChild(i).gameObject;
                    if(crateSkins[i].name == "Ticket_Crate")
                    {
                        // If no child is named Ticket_Crate this stays 0, so skin 0 then counts as
                        // the ticket block.
                        ticketIndex = i;
                    }
                }
            }
            landingParticles = transform.Find("LandingParticles").GetComponent<ParticleSystem>();
            explosionParticles = transform.Find("ExplosionParticles").GetComponent<ParticleSystem>();
            hoverParticles = transform.Find("HoverParticles").GetComponent<ParticleSystem>();
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (landingEnabled)
            {
                AudioManager.Play("BB Crate Release FX");
                // Parenting the effect and then zeroing its local position moves it to the crate's
                // origin; unparenting leaves it playing there in world space while the crate moves
                // on.
                landingParticles.transform.parent = transform;
                landingParticles.transform.localPosition = Vector3.zero;
                landingParticles.transform.parent = null;
                landingParticles.Stop();
                landingParticles.Play();
                // Only the first collision plays the effect; SelectType and SwitchParticles(true)
                // set the flag again.
                landingEnabled = false;
            }
        }

        public void SelectType()
        {
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Length-1.
            int randIndex = Random.Range(0, crateSkins.Length);
            activeSkin = randIndex;
            for (int i = 0; i < crateSkins.Length; i++)
            {
                if (i == randIndex)
                {
                    crateSkins[i].SetActive(true);
                }
                else
                {
                    crateSkins[i].SetActive(false);
                }
            }

            landingEnabled = true;
        }

        public void PutBackParticles()
        {
            explosionParticles.transform.parent = transform;
            explosionParticles.transform.localPosition = Vector3.zero;
            explosionParticles.Stop();

            landingParticles.transform.parent = transform;
            landingParticles.transform.localPosition = Vector3.zero;
            landingParticles.Stop();
        }

        public void Jump()
        {
            // The sideways force is drawn from -100000 to 99999, while the upward force is fixed
            // at 50000.
            GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-100000, 100000), 50000, 0));
        }

        public void Explode()
        {
            // The effect is detached at the crate's position before the skin is hidden, so the
            // burst stays where the crate was.
            explosionParticles.transform.parent = transform;
            explosionParticles.transform.localPosition = Vector3.zero;
            explosionParticles.transform.parent = null;
            crateSkins[activeSkin].SetActive(false);
            explosionParticles.Stop();
            explosionParticles.Play();
        }

        public void SwitchParticles(bool on)
        {
            // Acts only when the state changes; turning hover on also re-arms the landing effect.
            if (on && !hoverParticles.isPlaying)
            {
                landingEnabled = true;
                hoverParticles.Play();
            }
            else if(!on && hoverParticles.isPlaying)
            {
                hoverParticles.Stop();
            }
        }

        public int GetIndex()
        {
            return activeSkin;
        }

        public bool IsTicketBlock()
        {
            return ticketIndex == activeSkin;
        }

        // Update is called once per frame
        void Update()
        {
            if(addForceTowards != null)
            {
                // Normalizing the direction keeps the pull at forceAmount whatever the distance;
                // if the two positions coincide the direction is zero and no force is added.
                _rigidbody.AddForce(Vector3.Normalize(addForceTowards.transform.position - transform.position) * forceAmount);
            }
        }
    }
}
