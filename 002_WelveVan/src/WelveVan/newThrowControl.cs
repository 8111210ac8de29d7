/*
 * Throws pooled balls from the camera toward the clicked or touched point while canThrow is on.
 * newGameControl switches canThrow and calls SetBallMaterial. Each throw takes the next of eight
 * balls in turn, resets it, and pushes it toward the pressed point. A ball's collider turns on
 * only after it is more than 3 units from the camera.
 */
using UnityEngine;

namespace WelveVan
{
    public class newThrowControl : MonoBehaviour
    {
        public bool canThrow;
        public GameObject throwSphere;
        private GameObject[] ballPool = new GameObject[8];
        private int ballIndex;

        public Material[] sphereMaterials = new Material[11];

        // Use this for initialization
        void Awake()
        {
            for (int i = 0; i < ballPool.Length; ++i)
            {
                // Balls wait 100 units below the origin, with collision off, until thrown.
                ballPool[i] = Instantiate(throwSphere, Vector3.down * 100.0f, Quaternion.identity);
                ballPool[i].GetComponent<Collider>().enabled = false;
            }
        }

        public void SetBallMaterial()
        {
            // The current character's enum value indexes sphereMaterials, so it must be a valid
            // index into that array.
            int charIndex = (int)TALNETRO.PlayerProfile.currentCharacter;
            for (int i = 0; i < ballPool.Length; ++i)
            {
                ballPool[i].GetComponent<Renderer>().material = sphereMaterials[charIndex];
            }
        }

        void ThrowBallFromScreenPoint(Vector3 position)
        {
            AudioManager.Play("CS Ball Throw", SoundType.SFX);
            ballPool[ballIndex].transform.position = transform.position - (Vector3.forward * 1.5f) + Vector3.down;
            ballPool[ballIndex].transform.rotation = Quaternion.identity;
            Vector3 checkPos = position;
            // A screen z of 1 gives a point one unit in front of the camera. Subtracting the
            // camera position turns that point into the aim offset.
            Vector3 screenPoint = GetComponent<Camera>().ScreenToWorldPoint(checkPos);

            screenPoint -= transform.position;

            // Clearing velocity stops a reused ball from carrying its last motion into the new
            // throw.
            ballPool[ballIndex].GetComponent<Rigidbody>().velocity = Vector3.zero;
            ballPool[ballIndex].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            ballPool[ballIndex].GetComponent<Rigidbody>().AddForce((screenPoint * 1250.0f) + (Vector3.up * 250.0f));
            ballPool[ballIndex].GetComponent<Collider>().enabled = false;
            ballPool[ballIndex].GetComponent<sphereSparker>().effectAvailable = true;
            // Round robin: ball 7 is followed by ball 0, so a ninth quick throw reuses the first
            // ball.
            ballIndex += 1;
            if (ballIndex >= ballPool.Length)
                ballIndex = 0;
        }

        // Update is called once per frame
        void Update()
        {
            if (!canThrow)
                return;

            if (SystemInfo.deviceType == UnityEngine.DeviceType.Desktop)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    ThrowBallFromScreenPoint(Input.mousePosition + Vector3.forward);
                }
            }
            else
            {
                // Each touch that begins this frame throws its own ball.
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        ThrowBallFromScreenPoint(new Vector3(touch.position.x, touch.position.y, 1.0f));
                    }
                }
            }

            for (int i = 0; i < ballPool.Length; ++i)
            {
                if (!ballPool[i].GetComponent<Collider>().enabled && (Vector3.Distance(transform.position, ballPool[i].transform.position) > 3.0f))
                    ballPool[i].GetComponent<Collider>().enabled = true;
            }
        }
    }
}
