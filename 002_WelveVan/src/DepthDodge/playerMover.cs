/*
 * Moves a player tank left and right over ground made of dropped blocks. Update calls
 * CheckControl, which reads mouse or keys into left and right flags and passes a signed per-frame
 * step to MoveAmount. MoveAmount asks mg for the floor height at the current and target x, then
 * moves, climbs a slope, falls or kills the player. SetupAnimation uses the sign of that step to
 * choose the sprite facing, thrusters and throttle sound. Block hits arrive through
 * CollideWithBlock and KillPlayerIfStuck; Death stops effects and calls mg.GameOver, and
 * ResetPlayer restores the start state. Start must run before any other method, since it looks up
 * every component the rest of the code uses.
 */
using UnityEngine;
using TALNETRO;

namespace DepthDodge
{
    public class playerMover : MonoBehaviour
    {
        /// <summary>
        /// Main game component on "Main Camera". It supplies floor heights, the pause flag, block
        /// drop speed, rock position and game over.
        /// </summary>
        private mainGame mg;

        /// <summary>
        /// World units per second. At 60 fps one step is 3 * (1/60) = 0.05 units.
        /// </summary>
        private float moveSpeed = 3.0f;
        /// <summary>
        /// Only y is used, as the fall speed off an edge. It grows by -2 per second while falling
        /// and is reset to 0 on landing.
        /// </summary>
        private Vector2 velocity = Vector2.zero;

        private ParticleSystem explosion;
        private Animator spriteAnim;
        /// <summary>
        /// The "Body" child of the sprite. Its x scale is mirrored together with the sprite's when
        /// the tank faces right.
        /// </summary>
        private Transform tankImage;

        /// <summary>
        /// Spawn position captured in Start and restored by ResetPlayer.
        /// </summary>
        private Vector3 startPos;
        /// <summary>
        /// Block the player was sinking under when movement was locked. KillPlayerIfStuck compares
        /// each landed block against it.
        /// </summary>
        private GameObject lastStruck;
        private ParticleSystem leftSparks;
        private ParticleSystem rightSparks;
        private ParticleSystem leftThruster;
        private ParticleSystem rightThruster;

        /// <summary>
        /// Set by CheckPress. After a CheckPress call at most one is true, because right is only
        /// read when left is false.
        /// </summary>
        private bool _pressLeft;
        private bool _pressRight;

        /// <summary>
        /// False from Death until ResetPlayer. Update does nothing while it is false, and Death
        /// uses it so its effects run once.
        /// </summary>
        private bool alive = true;
        /// <summary>
        /// Cleared when a block comes down on the player from above. MoveAmount then returns at
        /// once until ResetPlayer sets it again.
        /// </summary>
        private bool movementEnabled = true;
        /// <summary>
        /// Set once the current tutorial step's input has been given. It stops CheckControl from
        /// rechecking that step and lets Update watch for the step's pause point. It is cleared on
        /// that pause and on death.
        /// </summary>
        private bool _startCountTime = false;
        // Use this for initialization
        void Start()
        {
            // Each lookup is by name. A missing object or child makes the chained GetComponent
            // call throw here.
            mg = GameObject.Find("Main Camera").GetComponent<mainGame>();
            explosion = transform.Find("Explosion").gameObject.GetComponent<ParticleSystem>();
            spriteAnim = transform.Find("TankSprite").gameObject.GetComponent<Animator>();
            tankImage = spriteAnim.transform.Find("Body");
            leftThruster = transform.Find("Left Bubbles").gameObject.GetComponent<ParticleSystem>();
            rightThruster = transform.Find("Right Bubbles").gameObject.GetComponent<ParticleSystem>();
            startPos = this.transform.position;
            leftSparks = transform.Find("Left Sparks").gameObject.GetComponent<ParticleSystem>();
            rightSparks = transform.Find("Right Sparks").gameObject.GetComponent<ParticleSystem>();

            // A zero step gives the idle clip, unmirrored scale, stopped thrusters and no throttle
            // loop, so the tank starts at rest.
            SetupAnimation(0.0f);
        }

        /// <summary>
        /// Records that the step's input was given, resumes the game and reports the step to
        /// SceneManager. Every caller checks !_startCountTime first, so it runs once per step.
        /// </summary>
        void FinishTutorial()
        {
            _startCountTime = true;
            mg.paused = false;
            SceneManager.Instance.FinishedStepTutorial(true);
        }

        /// <summary>
        /// While a tutorial is active and ready, step 0 accepts only left, step 1 only right and
        /// later steps either. An accepted press finishes the step and returns, so no movement
        /// happens that frame. The flags then keep their last values, so movement continues that
        /// way until Update pauses.
        /// </summary>
        void CheckControl()
        {

            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady()) // Start tutorial
            {
                // step 0
                if (SceneManager.Instance.tutorialStep == 0)
                {
                    // Input is read only until the step is accepted. Update clears _startCountTime
                    // again at the step's pause point.
                    if (!_startCountTime)
                    {
                        //Check only left
                        CheckPress(true, false);

                        if (_pressLeft)
                        {
                            FinishTutorial();
                            return;
                        }
                    }
                }
                else if (SceneManager.Instance.tutorialStep == 1)
                {
                    if (!_startCountTime)
                    {
                        //Check only right
                        CheckPress(false, true);

                        if (_pressRight)
                        {
                            // Step 1 also has mg drop its tutorial block before play resumes.
                            mg.TutorialDropBlock();

                            FinishTutorial();
                            return;
                        }
                    }
                }
                else
                {
                    if (!_startCountTime)
                    {
                        //Check both left and right
                        CheckPress(false, false);

                        if (_pressLeft || _pressRight)
                        {
                            FinishTutorial();
                            return;
                        }
                    }
                }
            }
            else if (!SceneManager.Instance.CheckTutorial() && SceneManager.Instance.maxTutorialStep == 0 && SceneManager.Instance.tutorialStep == 0)
            {
                // Outside the tutorial, input is read only while tutorialStep and maxTutorialStep
                // are both 0. In every other state the flags keep their last values.
                _pressLeft = _pressRight = false;
                CheckPress(false, false);

            }

            // One flag alone gives a step of ±deltaTime * moveSpeed, for example -0.05 at 60 fps
            // going left. No flag gives 0, which still calls MoveAmount so falling, rotation and
            // the idle animation keep updating.
            if (_pressLeft && !_pressRight)
                MoveAmount(-Time.deltaTime * moveSpeed);
            else if (_pressRight && !_pressLeft)
                MoveAmount(Time.deltaTime * moveSpeed);
            else
                MoveAmount(0.0f);

        }

        /// <summary>
        /// A held mouse button takes priority over keys. A press with x below half the screen width
        /// counts as left, anything else as right; at width 1080, x 540 is right. checkLeftOnly
        /// keeps right false and checkRightOnly keeps left false. When both sides are held, left
        /// wins.
        /// </summary>
        void CheckPress(bool checkLeftOnly = false, bool checkRightOnly = false)
        {
            if (Input.GetMouseButton(0)) // Check mouse click
            {
                if (checkRightOnly)
                    _pressLeft = false;
                else
                    _pressLeft = Input.mousePosition.x < Screen.width / 2.0f;

                _pressRight = false;
                if (!checkLeftOnly)
                    if (!_pressLeft)
                        _pressRight = Input.mousePosition.x >= Screen.width / 2.0f;
            }
            else
            {
                // Left is A, LeftArrow or LeftShift; right is D, RightArrow or RightShift.
                if (checkRightOnly)
                    _pressLeft = false;
                else
                    _pressLeft = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.LeftShift);

                _pressRight = false;

                if (!checkLeftOnly)
                    if (!_pressLeft)
                        _pressRight = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.RightShift);
            }
        }

        /// <summary>
        /// Runs even while paused if a tutorial is active, so tutorial input can resume play; it
        /// does nothing after death. After moving, an accepted step is watched for its pause point.
        /// There the game pauses, both flags clear, ShowInGameTutorial(false) is called and
        /// _startCountTime is reset, so CheckControl waits for the next input.
        /// </summary>
        void Update()
        {
            if (mg.paused && !SceneManager.Instance.CheckTutorial()) return;
            if (!alive) return;

            CheckControl();

            if (_startCountTime && SceneManager.Instance.CheckTutorial()) // Start tutorial
            {
                // step 1
                if (SceneManager.Instance.tutorialStep == 1) // Dodge green
                {
                    // Step 1 pauses once the player's x reaches -2.65 or less.
                    if (this.transform.position.x <= -2.65f)
                    {
                        mg.paused = true;
                        _pressLeft = false;
                        _pressRight = false;
                        SceneManager.Instance.ShowInGameTutorial(false);
                        _startCountTime = false;
                    }
                }
                //step 2
                else if (SceneManager.Instance.tutorialStep == 2) // Dodge red
                {
                    // Step 2 pauses once mg's current rock has come down to y 2.5 or lower.
                    if (mg.GetCurrentRockPos().y <= 2.5f)
                    {
                        mg.paused = true;

                        _pressLeft = false;
                        _pressRight = false;

                        SceneManager.Instance.ShowInGameTutorial(false);
                        _startCountTime = false;
                    }
                }
            }

        }

        /// <summary>
        /// Kills only when movement was locked by a block from above and the block now landing is
        /// that same block. Any other landing is ignored.
        /// </summary>
        public void KillPlayerIfStuck(GameObject landedBlock)
        {
            if (!movementEnabled)
            {
                if (lastStruck == landedBlock)
                {
                    Death();
                }
            }
        }

        /// <summary>
        /// A horizontal offset over 0.55 is a side hit. Sparks play on the side facing the block
        /// and the player is pushed away by a tenth of the offset; at player x 1.0 and block x 0.3
        /// the offset is 0.7, so left sparks play and the push is +0.07. A smaller offset is a hit
        /// from above. Above the resting height the player sinks with the block at blockDropSpeed
        /// and movement locks; otherwise it dies.
        /// </summary>
        public void CollideWithBlock(GameObject block)
        {
            float distToCenter = this.transform.position.x - block.transform.position.x;
            if (Mathf.Abs(distToCenter) > 0.55f)
            {
                if (distToCenter > 0.0f)
                {
                    if (!leftSparks.isPlaying)
                        leftSparks.Play();
                }
                else if (distToCenter < 0.0f)
                {
                    if (!rightSparks.isPlaying)
                        rightSparks.Play();
                }
                PushAmount(distToCenter / 10.0f);
            }
            else
            {
                // Floor height minus 0.4 is the player's resting y, the same offset MoveAmount
                // snaps to.
                float maxHeight = mg.GetHeightAtPosition(this.transform.position.x) - 0.4f;

                if (this.transform.position.y > maxHeight) //falling down
                {
                    this.transform.Translate(Vector3.down * Time.deltaTime * mg.blockDropSpeed);
                    // Remembers the block and locks movement for KillPlayerIfStuck.
                    lastStruck = block;
                    movementEnabled = false;
                }
                else
                {
                    Death();
                }
            }
        }

        /// <summary>
        /// Restores the alive and movement flags, sprite visibility, start position and upright
        /// rotation. velocity, the thrusters and _startCountTime are left as they are.
        /// </summary>
        public void ResetPlayer()
        {
            lastStruck = null;
            movementEnabled = true;
            alive = true;
            spriteAnim.gameObject.SetActive(true);
            transform.position = startPos;
            transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// The alive check makes repeated calls in the same frame, for example from both MoveAmount
        /// and CollideWithBlock, run the effects and GameOver only once.
        /// </summary>
        public void Death()
        {
            if (alive == false)
            {
                return;
            }

            if (AudioManager.IsPlaying("BA Throttle Loop (Layer2)", SoundType.SFX))
                AudioManager.StopSound("BA Throttle Loop (Layer2)");

            AudioManager.Play("DD Hit Wall Gameover FX", SoundType.SFX, 0.8f);

            explosion.Play();
            alive = false;
            _startCountTime = false;
            spriteAnim.gameObject.SetActive(false);

            if (leftThruster.isPlaying) leftThruster.Stop();

            if (rightThruster.isPlaying) rightThruster.Stop();

            mg.GameOver();
        }

        /// <summary>
        /// Zero selects the current character's idle clip at unmirrored scale, stops both thrusters
        /// and the throttle loop. Nonzero selects the moving clip. Below zero keeps the scale
        /// unmirrored and loops the right thruster; above zero mirrors sprite and body and loops
        /// the left thruster. Play is only called when the animator is not already in that state,
        /// so the clip is not restarted every frame.
        /// </summary>
        private void SetupAnimation(float amt)
        {
            if (amt == 0)
            {
                spriteAnim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                tankImage.transform.localScale = Vector3.one;
                switch(PlayerProfile.currentCharacter)
                {
                    case CHARACTER.Frendal:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Frendel"))
                            spriteAnim.Play("Idle_Frendel");
                        break;
                    case CHARACTER.Flora:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Flora"))
                            spriteAnim.Play("Idle_Flora");
                        break;
                    case CHARACTER.Boady:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Boady"))
                            spriteAnim.Play("Idle_Boady");
                        break;
                    case CHARACTER.George:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_George"))
                            spriteAnim.Play("Idle_George");
                        break;
                    case CHARACTER.Ayce:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Ayce"))
                            spriteAnim.Play("Idle_Ayce");
                        break;
                    case CHARACTER.Luna:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Luna"))
                            spriteAnim.Play("Idle_Luna");
                        break;
                    case CHARACTER.Pops:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Pops"))
                            spriteAnim.Play("Idle_Pops");
                        break;
                    case CHARACTER.Celeste:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Celeste"))
                            spriteAnim.Play("Idle_Celeste");
                        break;
                    case CHARACTER.Phil:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Phil"))
                            spriteAnim.Play("Idle_Phil");
                        break;
                    case CHARACTER.Nolyc:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Nolyc"))
                            spriteAnim.Play("Idle_Nolyc");
                        break;
                    case CHARACTER.Doge:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Doge"))
                            spriteAnim.Play("Idle_Doge");
                        break;
                }
                // The loop setting acts as the thruster's on marker. Checking it avoids calling
                // Stop or Play again on every frame.
                if (leftThruster.main.loop)
                {
                    var main = leftThruster.main;
                    main.loop = false;
                    leftThruster.Stop();
                }
                if (rightThruster.main.loop)
                {
                    var main = rightThruster.main;
                    main.loop = false;
                    rightThruster.Stop();
                }
                if (AudioManager.IsPlaying("BA Throttle Loop (Layer2)", SoundType.SFX))
                    AudioManager.StopSound("BA Throttle Loop (Layer2)");
            }
            else
            {
                switch (PlayerProfile.currentCharacter)
                {
                    case CHARACTER.Frendal:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Frendel"))
                            spriteAnim.Play("Left_Frendel");
                        break;
                    case CHARACTER.Flora:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Flora"))
                            spriteAnim.Play("Left_Flora");
                        break;
                    case CHARACTER.Boady:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Boady"))
                            spriteAnim.Play("Left_Boady");
                        break;
                    case CHARACTER.George:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_George"))
                            spriteAnim.Play("Left_George");
                        break;
                    case CHARACTER.Ayce:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Ayce"))
                            spriteAnim.Play("Left_Ayce");
                        break;
                    case CHARACTER.Luna:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Luna"))
                            spriteAnim.Play("Left_Luna");
                        break;
                    case CHARACTER.Pops:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Pops"))
                            spriteAnim.Play("Left_Pops");
                        break;
                    case CHARACTER.Celeste:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Celeste"))
                            spriteAnim.Play("Left_Celeste");
                        break;
                    case CHARACTER.Phil:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Phil"))
                            spriteAnim.Play("Left_Phil");
                        break;
                    case CHARACTER.Nolyc:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Nolyc"))
                            spriteAnim.Play("Left_Nolyc");
                        break;
                    case CHARACTER.Doge:
                        if (!spriteAnim.GetCurrentAnimatorStateInfo(0).IsName("Left_Doge"))
                            spriteAnim.Play("Left_Doge");
                        break;
                }

                if (amt < 0)
                {
                    spriteAnim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    tankImage.transform.localScale = Vector3.one;
                    if (!rightThruster.main.loop)
                    {
                        var main = rightThruster.main;
                        main.loop = true;
                        rightThruster.Play();
                    }
                    if (leftThruster.main.loop)
                    {
                        var main = leftThruster.main;
                        main.loop = false;
                        leftThruster.Stop();
                    }
                }
                else
                {
                    spriteAnim.transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
                    tankImage.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    if (!leftThruster.main.loop)
                    {
                        var main = leftThruster.main;
                        main.loop = true;
                        leftThruster.Play();
                    }
                    if (rightThruster.main.loop)
                    {
                        var main = rightThruster.main;
                        main.loop = false;
                        rightThruster.Stop();
                    }
                }
                // The throttle loop and its one-shot start only when the loop is not already
                // playing, so they do not restart each frame.
                if (!AudioManager.IsPlaying("BA Throttle Loop (Layer2)", SoundType.SFX))
                {
                    AudioManager.PlayLoop("BA Throttle Loop (Layer2)", SoundType.SFX, 1.0f, false, 2.0f);
                    AudioManager.Play("BA Throttle (Layer1)", SoundType.SFX, 0.5f);
                }
            }
        }

        /// <summary>
        /// Moves only when the player is at or above the resting height at the destination, so a
        /// push never drives it into higher ground. A destination resting height below -50 cancels
        /// the push.
        /// </summary>
        private void PushAmount(float amt)
        {
            float maxHeight = mg.GetHeightAtPosition(this.transform.position.x + amt) - 0.4f;

            if (maxHeight < -50.0f) return;

            if (this.transform.position.y >= maxHeight)
            {
                this.transform.Translate(Vector3.right * amt);
            }
        }

        /// <summary>
        /// Does nothing while movement is locked. A lower or equal floor ahead means a plain
        /// sideways move; a higher one is a slope that can only be climbed once the tank is turned
        /// upright toward it. Afterwards the player falls toward the floor if above it, and the
        /// rotation is eased toward the slope angle or back to upright.
        /// </summary>
        private void MoveAmount(float amt)
        {
            if (!movementEnabled) return;

            SetupAnimation(amt);

            float maxHeight = mg.GetHeightAtPosition(this.transform.position.x) - 0.4f;
            float newMaxHeight = mg.GetHeightAtPosition(this.transform.position.x + amt) - 0.4f;

            bool onSlope = false;

            // Being below the current resting height means the floor rose under the player faster
            // than it could climb.
            if (this.transform.position.y < maxHeight) //when the floor changes heights too quickly
            {
                Death();
            }

            // A destination resting height below -50 stops the whole move, including falling and
            // rotation, for this frame.
            if (newMaxHeight < -50.0f)
                return;

            if (this.transform.position.y >= newMaxHeight)
            {
                this.transform.Translate(Vector3.right * amt);
            }
            else if (this.transform.position.y < newMaxHeight) //Climbing Slope
            {
                // Climbing needs the rotation within 5 degrees of z +90 when moving right or z -90
                // when moving left. Until then the tank holds still while the rotation step at the
                // end turns it.
                onSlope = true;
                bool canClimb = false;
                if (amt > 0.0f)
                {
                    if (Quaternion.Angle(this.transform.rotation, Quaternion.Euler(0.0f, 0.0f, 90.0f)) < 5.0f)
                    {
                        canClimb = true;
                    }

                }
                else if (amt < 0.0f)
                {
                    if (Quaternion.Angle(this.transform.rotation, Quaternion.Euler(0.0f, 0.0f, -90.0f)) < 5.0f)
                    {
                        canClimb = true;
                    }
                }

                if (canClimb)
                {
                    // The translate is along the local up axis by |amt|. World y is then clamped
                    // to the destination height so the climb never ends above it.
                    this.transform.Translate(Vector3.up * Mathf.Abs(amt));

                    float distDif = this.transform.position.y - newMaxHeight;

                    if (distDif > 0.0f)
                    {
                        this.transform.position = new Vector3(this.transform.position.x, newMaxHeight, this.transform.position.z);
                    }
                }

            }

            // Recomputed because x may have changed above.
            maxHeight = mg.GetHeightAtPosition(this.transform.position.x) - 0.4f;

            // Off an edge and not climbing: each frame velocity.y drops by deltaTime * 2 and the
            // player moves by it. At 60 fps that is about -0.033, then -0.067. On passing the
            // floor it snaps to the resting height and the speed resets.
            if (this.transform.position.y > maxHeight && !onSlope)
            { // Check if falling off an edge
                velocity.y -= Time.deltaTime * 2.0f;
                this.transform.Translate(Vector3.up * velocity.y);

                if (this.transform.position.y < maxHeight)
                {
                    this.transform.position = new Vector3(this.transform.position.x, maxHeight, this.transform.position.z);
                    velocity.y = 0.0f;
                }
            }

            // On a slope the rotation moves 35% of the way per frame toward ±90 degrees, which is
            // what lets the climb check pass; elsewhere it moves 25% toward upright.
            if (onSlope)
            {
                if (amt > 0.0f)
                    this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(0.0f, 0.0f, 90.0f), 0.35f);
                else
                    this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(0.0f, 0.0f, -90.0f), 0.35f);
            }
            else
            {
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.identity, 0.25f);
            }
        }
    }
}
