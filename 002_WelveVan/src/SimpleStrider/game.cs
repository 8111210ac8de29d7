using System;
using UnityEngine;
using TALNETRO;

namespace SimpleStrider
{
    /// <summary>
    /// This controller handles a lot of the top-level logic of the game: the score, the sky phases,
    /// the asteroids near the end of the run, resetting the level, and moving itself along after
    /// the character.
    ///
    /// For example, the background scroller takes in the movement of this game object and itself
    /// translates whatever needs to be translated.
    /// </summary>
    public class game : MonoBehaviour
    {
        /// <summary>
        /// The amount of X distance that one "click" of the character is worth. Used to
        /// calculate moving things around in the scene for background effects.
        /// </summary>
        public float goalAmt = 7;

        /// <summary>
        /// The legSwitcher component that drives the character.
        /// </summary>
        private legSwitcher ls;

        /// <summary>
        /// The background component for this level.
        /// </summary>
        private backgroundScroller bs;

        /// <summary>
        /// Reference to the text in the scene that's the player's current score!
        /// </summary>
        private TextMesh scoreText;

        /// <summary>
        /// The best score so far, updated whenever the game is reset.
        /// </summary>
        public int bestScore = 0;

        /// <summary>
        /// The player's current score.
        /// </summary>
        private int score = 0;

        /// <summary>
        /// Captures the initial starting position so that when the level restarts,
        /// this object can be put back there.
        /// </summary>
        private Vector3 initPos;

        /// <summary>
        /// A countdown variable that determines when the next asteroid launch attempt happens.
        /// </summary>
        private float asteroidCD;

        /// <summary>
        /// The animator of the sky object.
        /// </summary>
        private Animator skyAnim;

        /// <summary>
        /// 0, 1, 2. Used during the update to determine the sky animation: day, dusk, night.
        /// </summary>
        private int skyPhase;

        /// <summary>
        /// Bool that we check and set once the asteroid part of the run is reached.
        /// </summary>
        private bool asteroidsAvailable;

        /// <summary>
        /// Three arrays of gameobjects, one per asteroid size.
        /// </summary>
        private GameObject[][] asteroidPools = new GameObject[3][];

        /// <summary>
        /// Inside the awake function, we get the legSwitcher component, find the scoreboard, the backgroundScroller
        /// component and the sky animator. We also store the starting position of this object.
        /// </summary>
        private void Awake()
        {
            // Get the main legSwitch component... et cetera.
            ls = GetComponent<legSwitcher>();
            // Child lookups by name; the scoreboard must be a child called "New Text" and the
            // scenery an object called "Backgrounds".
            scoreText = transform.Find("New Text").GetComponent<TextMesh>();
            bs = GameObject.Find("Backgrounds").GetComponent<backgroundScroller>();

            // Remember where to go back to on reset.
            initPos = transform.position;
            // Played by state name in ResetGame and UpdateCamera, so this Animator must hold
            // states with those exact names.
            skyAnim = GameObject.Find("Sky").GetComponent<Animator>();
        }

        /// <summary>
        /// This loops through all three sizes of asteroids and all the individual asteroids for each,
        /// filling the pools and deactivating every asteroid.
        ///
        /// This assumes the asteroids in the hierarchy are children of their size!
        /// </summary>
        private void Start()
        {
            // Setup the asteroid pools
            Transform pools = GameObject.Find("Asteroid Pool").transform;
            // Any child not named Small, Medium or Large is skipped; if one of the three is absent
            // its pool stays null and the loops in ResetGame and AsteroidLogic throw.
            for (int i = 0; i < pools.childCount; i++)
            {
                Transform p = pools.GetChild(i);
                if (p.name == "Small")
                {
                    asteroidPools[0] = new GameObject[p.childCount];
                    for (int j = 0; j < asteroidPools[0].Length; j++)
                    {
                        asteroidPools[0][j] = p.GetChild(j).gameObject;
                        // Pooled asteroids start inactive, since LaunchAsteroid only picks
                        // inactive ones.
                        asteroidPools[0][j].SetActive(false);
                    }
                }
                else if (p.name == "Medium")
                {
                    asteroidPools[1] = new GameObject[p.childCount];
                    for (int j = 0; j < asteroidPools[1].Length; j++)
                    {
                        asteroidPools[1][j] = p.GetChild(j).gameObject;
                        asteroidPools[1][j].SetActive(false);
                    }
                }
                else if (p.name == "Large")
                {
                    asteroidPools[2] = new GameObject[p.childCount];
                    for (int j = 0; j < asteroidPools[2].Length; j++)
                    {
                        asteroidPools[2][j] = p.GetChild(j).gameObject;
                        asteroidPools[2][j].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the current score.
        /// </summary>
        /// <param name="to">Integer to set the actual score to.</param>
        public void SetScore(int to)
        {
            score = to;
        }

        /// <summary>
        /// Restarts the game.
        ///
        /// Sets all the asteroids to be non-active, sets the best score, toggles off the asteroids
        /// themselves, sets the score to zero, sets the position to initial, resets the background,
        /// resets the phase of the sky, and also sets the sky animator to idle.
        /// </summary>
        public void ResetGame()
        {
            // Clear the in-progress asteroids.
            for (int i = 0; i < asteroidPools.Length; i++)
            {
                // Asteroids are only deactivated here, unlike the fall-behind path in
                // AsteroidLogic, which also calls Reset on each asteroid.
                for (int j = 0; j < asteroidPools[i].Length; j++)
                {
                    asteroidPools[i][j].SetActive(false);
                }
            }

            // Keep the best score.
            if (score > bestScore)
            {
                // Compared before score is cleared below; swapping the order would never raise the
                // best score.
                bestScore = score;
            }
            // Cleared so the asteroid music block runs again when the next run passes the
            // threshold.
            asteroidsAvailable = false;
            score = 0;
            transform.position = initPos;

            bs.Reset();
            skyPhase = 0;
            skyAnim.Play("Daytime_Idle");
        }

        /// <summary>
        /// Launches one asteroid.
        /// Notably, no cooldown; we reach this only from the asteroid logic which uses cooldown.
        /// We select the first inactive asteroid of the pool, activate it, place it above and ahead,
        /// push it with a random force depending on its size, and launch it.
        /// </summary>
        /// <param name="size">Index of the asteroid pool: 0 small, 1 medium, 2 large.</param>
        private void LaunchAsteroid(int size)
        {
            // Stays -1 when every asteroid of this size is already in flight, and then nothing
            // launches.
            int chosenAsteroid = -1;
            for (int i = 0; i < asteroidPools[size].Length; i++)
            {
                if (!asteroidPools[size][i].activeSelf)
                {
                    chosenAsteroid = i;
                    break;
                }
            }
            if (chosenAsteroid >= 0)
            {
                asteroidPools[size][chosenAsteroid].SetActive(true);
                // Placed at this object's position plus a fixed offset above and ahead.
                asteroidPools[size][chosenAsteroid].transform.position = transform.position + new Vector3(10, 20, 10);

                Vector3 asteroidForce = Vector3.zero;
                if (size == 0)
                {
                    // Both parts are zero or negative, so asteroids are pushed downward and back
                    // toward the character; bigger sizes get bigger ranges.
                    asteroidForce = ((Vector2.up * UnityEngine.Random.Range(-300f, 0f)) + (Vector2.right * UnityEngine.Random.Range(-200f, 0f)));
                }
                else if (size == 1)
                {
                    asteroidForce = ((Vector2.up * UnityEngine.Random.Range(-2000f, -750f)) + (Vector2.right * UnityEngine.Random.Range(-350f, 0f)));
                }
                else if (size == 2)
                {
                    asteroidForce = ((Vector2.up * UnityEngine.Random.Range(-4000f, -1000f)) + (Vector2.right * UnityEngine.Random.Range(-500f, 0f)));
                }
                // Applied once as a single push; an unknown size leaves the force at zero.
                asteroidPools[size][chosenAsteroid].GetComponent<Rigidbody2D>().AddForce(asteroidForce);

                asteroidPools[size][chosenAsteroid].GetComponent<asteroid>().Launch();
            }
        }

        /// <summary>
        /// Check whether we've entered the asteroid part of the level and conditionally change the audio.
        /// Loop through all the asteroids and if they've fallen behind the player,
        /// reset them for use later in the level.
        ///
        /// Declare an integer array for the counts of the different asteroids. Check what part of
        /// the run the player has reached and set the chance of each of the three different asteroids.
        /// Update the cooldown value, and when it runs out loop through the three sizes of asteroid and pick a random
        /// number. If the number is below the corresponding value in the integer array, launch an asteroid of
        /// that type.
        /// </summary>
        private void AsteroidLogic()
        {
            // With goalAmt 7 this is x 140; the flag makes the audio switch run only once per run.
            if (transform.position.x > 20 * goalAmt && !asteroidsAvailable)
            {
                asteroidsAvailable = true;

                // The music is only switched when the rocks track is not already playing, so a
                // reset then a new crossing does not restart it.
                if (!AudioManager.IsPlaying("SS Gameplay ROCKS BGM LOOP", SoundType.MUSIC))
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("SS Gameplay ROCKS BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
                }
                if (!AudioManager.IsPlaying("SS Rocks LOOP", SoundType.SFX))
                {
                    AudioManager.PlayLoop("SS Rocks LOOP", SoundType.SFX, 1f, false, 2f);
                }
            }
            for (int i = 0; i < asteroidPools.Length; i++)
            {
                for (int j = 0; j < asteroidPools[i].Length; j++)
                {
                    // Anything more than 20 units behind this object is returned to the pool,
                    // including asteroids never launched that sit at their starting place.
                    if (asteroidPools[i][j].transform.position.x < (transform.position.x - 20))
                    {
                        asteroidPools[i][j].GetComponent<asteroid>().Reset();
                        asteroidPools[i][j].SetActive(false);
                    }
                }
            }
            int[] count = new int[3];
            for (int i = 0; i < 3; i++)
            {
                count[i] = 0;
            }
            // Brackets run from farthest to nearest so the first match wins; before 20 * goalAmt
            // all counts stay 0 and nothing launches.
            if (transform.position.x > 120 * goalAmt)
            {
                count[0] = 3;
                count[1] = 5;
                count[2] = 2;
            }
            else if (transform.position.x > 110 * goalAmt)
            {
                count[0] = 3;
                count[1] = 5;
                count[2] = 1;
            }
            else if (transform.position.x > 100 * goalAmt)
            {
                count[0] = 3;
                count[1] = 4;
                count[2] = 0;
            }
            else if (transform.position.x > 90 * goalAmt)
            {
                count[0] = 3;
                count[1] = 4;
                count[2] = 0;
            }
            else if (transform.position.x > 80 * goalAmt)
            {
                count[0] = 3;
                count[1] = 3;
                count[2] = 0;
            }
            else if (transform.position.x > 70 * goalAmt)
            {
                count[0] = 4;
                count[1] = 3;
                count[2] = 0;
            }
            else if (transform.position.x > 60 * goalAmt)
            {
                count[0] = 5;
                count[1] = 2;
                count[2] = 0;
            }
            else if (transform.position.x > 50 * goalAmt)
            {
                count[0] = 5;
                count[1] = 2;
                count[2] = 0;
            }
            else if (transform.position.x > 40 * goalAmt)
            {
                count[0] = 6;
                count[1] = 1;
                count[2] = 0;
            }
            else if (transform.position.x > 30 * goalAmt)
            {
                count[0] = 6;
                count[1] = 1;
                count[2] = 0;
            }
            else if (transform.position.x > 20 * goalAmt)
            {
                count[0] = 6;
                count[1] = 0;
                count[2] = 0;
            }

            // The cooldown keeps counting down before the threshold too, so the first tick after
            // it may come at once.
            asteroidCD -= Time.deltaTime;
            if (asteroidCD < 0)
            {
                // This tries to fire something from EVERY POOL every time the CD resets.
                asteroidCD = 0.2f;
                for (int i = 0; i < 3; i++)
                {
                    // Integer Range excludes the top, giving 1 to 9; a count of 3 fires on 1 or 2,
                    // so the chance per tick is (count - 1) / 9, and count 1 never fires.
                    int r = UnityEngine.Random.Range(1, 10);
                    if (r < count[i])
                    {
                        LaunchAsteroid(i);
                    }
                }
            }
        }

        /// <summary>
        /// The whole logic of update shuts down when the player is paused.
        /// </summary>
        private void Update()
        {
            // While paused nothing follows the character, scrolls or updates the score.
            if (ls.paused)
            {
                return;
            }
            UpdateCamera();
        }

        /// <summary>
        /// Freezes the game to show the in-game tutorial after a tap, while the tutorial applies.
        /// </summary>
        private void LateUpdate()
        {
            // Runs after all Update calls, so isTap reflects this frame's input before the freeze
            // is applied.
            if (!ls.paused && ls.isTap && SceneManager.Instance.CheckTutorial())
            {
                SceneManager.Instance.ShowInGameTutorial(false);
                Debug.Log(" trying to freeze game ");
                // The character is made kinematic before pausing so physics stops moving it while
                // frozen.
                ls.SetKinematic(true);
                ls.paused = true;
                Debug.Log(" game should have frozen ");
            }
        }

        /// <summary>
        /// Whether the left mouse button was pressed this frame.
        /// </summary>
        /// <returns></returns>
        public bool IsEnter()
        {
            return Input.GetMouseButtonDown(0);
        }

        /// <summary>
        /// Runs the asteroid logic and updates the sky animations based on this
        /// object's position.
        ///
        /// Also triggers a jump on presses of the E key, follows the character and updates the score display.
        /// </summary>
        private void UpdateCamera()
        {
            AsteroidLogic();
            if (skyPhase == 0)
            {
                if (transform.position.x > 15 * goalAmt)
                {
                    // Fires once at 15 * goalAmt, x 105 with goalAmt 7; the phase change makes
                    // each transition play only once per run.
                    skyAnim.Play("Day_To_Dusk");
                    skyPhase = 1;
                }

            }
            else if (skyPhase == 1)
            {
                if(transform.position.x > 45 * goalAmt)
                {
                    skyAnim.Play("Dusk_To_Night");
                    skyPhase = 2;
                }
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                ls.Jump();
            }

            // cameraLate lies a quarter of the way from the character to this object, so this object follows
            // the character with a delay.
            Vector3 cameraLate = Vector3.Lerp(ls.spiderPos(), transform.position, 0.25f);

            // Scroll the background layers by how far this object moves this frame.
            bs.ScrollAmount(cameraLate.x - transform.position.x);

            // Update with the already-existing Y
            transform.position = new Vector3(cameraLate.x, transform.position.y, transform.position.z);

            // Update the score display.
            scoreText.text = string.Empty + score;
        }
    }
}
