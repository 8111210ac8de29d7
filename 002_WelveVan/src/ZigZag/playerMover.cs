/*
 * Moves the player along a zigzag path: each frame it turns toward one of four diagonal headings
 * and moves forward at a speed that slowly rises to a cap. A click while lined up with the current
 * heading asks pathGenerator for the next turn and fires the matching thruster, and once the new
 * heading is reached the turn is validated with the generator. Touching a ticket trigger collects
 * it, and any other trigger reports a loss to gameMain. In tutorial mode, turns are taken only
 * while the game is paused, which happens when a raycast ahead hits something.
 */
using UnityEngine;

namespace ZigZag
{
    public class playerMover : MonoBehaviour
    {
        /// <summary>
        /// Added once per frame and not scaled by time, so going from 15 to the cap of 40 takes 25
        /// / 0.00275 ≈ 9091 frames.
        /// </summary>
        private const float SPEED_CONST = 0.00275f;

        private gameMain gm;
        private Camera mainCam;
        private pathGenerator pathGen;

        private Vector3 startPosition;
        private ParticleSystem[] explosionParticles;
        private GameObject characterSprite;
        private int targetDirection;
        private Collider charCollider;
        float speed = 15.0f;
        GameObject[] trails = new GameObject[2];

        /// <summary>
        /// Headings about z, indexed by direction: 0 = 45°, 1 = 315°, 2 = 135° and 3 = 225°.
        /// </summary>
        private Quaternion[] directionRotations = new Quaternion[4];
        /// <summary>
        /// Set when a turn starts and cleared once the rotation is within 1°, so ValidateTurn runs
        /// once per turn. Because it starts true, the first alignment also validates.
        /// </summary>
        private bool turning = true;

        private ParticleSystem[] thrusters = new ParticleSystem[2];

        /// <summary>
        /// Row 0 holds sprite variants and rows 1 and 2 hold trail variants. The 11 columns are the
        /// children named "0" to "10", one per character.
        /// </summary>
        private GameObject[,] uniqueCharacterAssets = new GameObject[3, 11];

        /// <summary>
        /// Caches the scene references and child objects, then hides the sprite and trails until
        /// ResetPlayer shows them.
        /// </summary>
        void Start()
        {
            gm = GameObject.Find("Main Camera").GetComponent<gameMain>();
            mainCam = gm.GetComponent<Camera>();
            pathGen = GameObject.Find("PathGenerator").GetComponent<pathGenerator>();
            charCollider = GetComponent<Collider>();

            startPosition = transform.position;
            Transform ep = transform.Find("Explosion Particles");
            explosionParticles = new ParticleSystem[ep.childCount];
            for (int i = 0; i < explosionParticles.Length; i++)
            {
                explosionParticles[i] = ep.GetChild(i).gameObject.GetComponent<ParticleSystem>();
            }

            characterSprite = transform.Find("Combination Cube").Find("Sprite").gameObject;
            trails[0] = transform.Find("Combination Cube").Find("Particle Trail 1").gameObject;
            trails[1] = transform.Find("Combination Cube").Find("Particle Trail 2").gameObject;

            for (int i = 0; i < 11; i++)
            {
                uniqueCharacterAssets[0, i] = characterSprite.transform.Find("" + i).gameObject;
                uniqueCharacterAssets[1, i] = trails[0].transform.Find("" + i).gameObject;
                uniqueCharacterAssets[2, i] = trails[1].transform.Find("" + i).gameObject;
            }

            directionRotations[2] = Quaternion.Euler(new Vector3(0, 0, 135));
            directionRotations[3] = Quaternion.Euler(new Vector3(0, 0, 225));
            directionRotations[0] = Quaternion.Euler(new Vector3(0, 0, 45));
            directionRotations[1] = Quaternion.Euler(new Vector3(0, 0, 315));
            targetDirection = 1;

            thrusters[0] = transform.Find("LeftThrust").gameObject.GetComponent<ParticleSystem>();
            thrusters[1] = transform.Find("RightThrust").gameObject.GetComponent<ParticleSystem>();

            characterSprite.SetActive(false);
            trails[0].SetActive(false);
            trails[1].SetActive(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            ticket c = other.gameObject.GetComponent<ticket>();
            if (c != null)
            {
                // Queues a ticket event at the ticket's screen position and counts one ticket in
                // the tracker. Explode then disables its collider, so it can't be collected again.
                TALNETRO.ScoreManager.Instance.QueueGameTickets("ThrustVector-TicketEvent", mainCam.WorldToScreenPoint(other.transform.position), 0, TALNETRO.GamePlayTracker.Instance.GamePlayID,
                TALNETRO.GamePlayTracker.Instance.GamePlayTime, TALNETRO.GamePlayTracker.Instance.CharacterID, true, false);
                GameObject.Find("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1);
                c.Explode();
            }
            else
            {
                gm.LostGame();
            }
        }

        /// <summary>
        /// Restarts every explosion particle system and disables the collider so no further
        /// triggers fire. ResetPlayer restores the collider and visuals.
        /// </summary>
        public void Explode()
        {
            for (int i = 0; i < explosionParticles.Length; i++)
            {
                if (explosionParticles[i].isPlaying)
                {
                    explosionParticles[i].Stop();
                }
                explosionParticles[i].Play();
            }
            charCollider.enabled = false;
            characterSprite.SetActive(false);
            trails[0].SetActive(false);
            trails[1].SetActive(false);

        }

        /// <summary>
        /// Restores the start position, the heading at index 1 and the base speed, shows the
        /// visuals and selects the current character's assets.
        /// </summary>
        public void ResetPlayer()
        {
            targetDirection = 1;
            transform.rotation = directionRotations[targetDirection];
            transform.position = startPosition;
            characterSprite.SetActive(true);
            charCollider.enabled = true;
            trails[0].SetActive(true);
            trails[1].SetActive(true);
            speed = 15.0f;
            UpdateCharacter();
        }

        /// <summary>
        /// In all three rows, activates only the column matching the profile's current character.
        /// </summary>
        public void UpdateCharacter()
        {
            for (int i = 0; i < 11; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (i == (int)TALNETRO.PlayerProfile.currentCharacter)
                    {
                        uniqueCharacterAssets[j, i].SetActive(true);
                    }
                    else
                    {
                        uniqueCharacterAssets[j, i].SetActive(false);
                    }
                }
            }
        }

        void Update()
        {
            if (gm.paused)
            {
                // While paused in the tutorial, an accepted turn click moves the player again,
                // unpauses the game and advances the tutorial.
                if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady() && CheckTurningClick())
                {
                    RotateObject();
                    MoveObject();
                    gm.paused = false;
                    TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                }
                return;
            }

            // Outside the tutorial, clicks are checked every frame; inside the tutorial they are
            // taken only through the paused branch above.
            if (!TALNETRO.SceneManager.Instance.CheckTutorial())
            {
                CheckTurningClick();
            }

            RotateObject();
            MoveObject();

            if (TALNETRO.SceneManager.Instance.CheckTutorial())
            {
                // Local up is the direction of travel, because MoveObject translates along
                // Vector3.up.
                Vector3 fwd = transform.TransformDirection(Vector3.up);
                if (Physics.Raycast(transform.position, fwd, 3.0f))
                {
                    gm.paused = true;
                    TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
                }
            }
        }

        public bool IsDown()
        {
            return Input.GetMouseButtonDown(0);
        }

        private bool CheckTurningClick()
        {
            // A click is accepted only within 1° of the current heading, so a new turn can't be
            // queued mid-rotation.
            float angle = Quaternion.Angle(transform.rotation, directionRotations[targetDirection]);
            if (IsDown() && angle < 1.0f)
            {
                pathGenerator.DiagonalDir changeDir = pathGen.GetNextTurn();
                targetDirection = (int)changeDir;
                turning = true;
                thrusters[0].Stop();
                thrusters[1].Stop();
                thrusters[0].Clear();
                thrusters[1].Clear();
                // A previous turn of 0 plays the left sound and thruster; any other value uses the
                // right ones.
                if ((int)pathGen.prevPlayerTurn == 0)
                {
                    AudioManager.Play("GG Turn Left", SoundType.SFX, 0.25f, null, false, false, false, 2f, 2f, 1f);
                    thrusters[0].Play();
                }
                else
                {
                    AudioManager.Play("GG Turn Right", SoundType.SFX, 0.25f, null, false, false, false, 2f, 2f, 1f);
                    thrusters[1].Play();
                }
                return true;
            }
            return false;
        }

        private void RotateObject()
        {
            Quaternion toRotation = directionRotations[targetDirection];
            float angle = Quaternion.Angle(transform.rotation, toRotation);

            if (turning && angle < 1.0f)
            {
                turning = false;
                pathGen.ValidateTurn();
                thrusters[0].Stop();
                thrusters[1].Stop();
            }

            // A factor of 0.5 halves the remaining angle each frame, so a 90° turn falls below the
            // 1° threshold after 7 frames (90 / 128 ≈ 0.7°).
            transform.rotation = Quaternion.Lerp(transform.rotation, toRotation, 0.5f);
        }

        private void MoveObject()
        {
            if (speed >= 40.0f)
            {
                speed = 40.0f;
            }
            else
            {
                speed += SPEED_CONST;
            }

            // Moves along the current heading, scaled by the smoothed frame time.
            transform.Translate(Vector3.up * Time.smoothDeltaTime * speed);
        }
    }
}
