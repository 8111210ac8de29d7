/*
 * Flies a 2D ship with two thrusters. The left input pushes it up and to the right and spins it
 * clockwise, the right input pushes it up and to the left and spins it counter-clockwise, and
 * using both gives mostly upward thrust. Each active thruster drains fuel every physics step, and
 * fuel tanks refill it. Running out of fuel or any collision calls Lose, which hides the ship and
 * notifies gameManager. While gm is paused in tutorial mode, the ship waits for the input the
 * current step asks for, then unpauses and makes the body dynamic. During the step it reports
 * completion once the ship passes a position threshold, and WaitForUpdate then re-pauses it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace n1969
{
    public class shipController : MonoBehaviour
    {
        private gameManager gm;
        private Rigidbody2D rigid;
        private ParticleSystem leftParticles;
        private ParticleSystem rightParticles;
        private ParticleSystem explosion;
        private bool leftTouch;
        private bool rightTouch;
        private Transform fuelBar;
        /// <summary>
        /// Upper limit for fuel, and the value that a full bar width stands for.
        /// </summary>
        private float maxFuel = 200f;
        /// <summary>
        /// The fill's x scale and x position at full fuel. UpdateFuelBar shrinks the bar relative
        /// to these.
        /// </summary>
        private float barWidth;
        private float barXStart;
        private GameObject fuelLeft;
        private Transform fuelRight;
        private float barRightXStart;
        /// <summary>
        /// Latch that stops a tutorial step from being reported more than once. It is cleared when
        /// the next step's required input unpauses the game.
        /// </summary>
        private bool _isTutorial;
        public float fuelAmt = 200f;
        public Sprite[] spriteTextures = new Sprite[5];

        void Awake()
        {
            gm = GameObject.Find("Main Camera").GetComponent<gameManager>(); // This game object is the ship so find the game manager script attached to the main camera
            rigid = this.GetComponent<Rigidbody2D>(); // This ship object has a rigidbody
            leftParticles = this.transform.Find("Left Bubbles").GetComponent<ParticleSystem>();
            rightParticles = this.transform.Find("Right Bubbles").GetComponent<ParticleSystem>();
            leftParticles.Stop();
            rightParticles.Stop();
            explosion = GameObject.Find("FancyExplosion").GetComponent<ParticleSystem>(); // Get the explosion object which has the particle system attached
            fuelBar = GameObject.Find("BarFill").transform;
            barWidth = fuelBar.localScale.x;
            barXStart = fuelBar.localPosition.x;
            fuelLeft = GameObject.Find("BarFillLeft");
            fuelRight = GameObject.Find("BarFillRight").transform;
            barRightXStart = fuelRight.localPosition.x;
            SetCharacter();
        }

        public void SetCharacter()
        {
            // The character value is used directly as an index into spriteTextures, so it must
            // fall within the array's bounds.
            this.GetComponent<SpriteRenderer>().sprite = spriteTextures[(int)TALNETRO.PlayerProfile.currentCharacter];
        }

        public void Reset()
        {
            // Resets fuel, the bar, rotation, velocity and sprite. It does not re-enable the
            // object that Lose hides.
            fuelAmt = 200f;
            UpdateFuelBar();
            this.transform.rotation = Quaternion.identity; // reset the ship's rotation (upright)
            this.GetComponent<Rigidbody2D>().velocity = Vector3.zero; // positon stays the same however it does not move anymore so stoped
            SetCharacter();
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            Lose();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Pickups are recognised by the name of the child trigger the ship touches. The pickup
            // component that gets struck is on that child's parent.
            if (other.name == "TicketAnimation")
            {
                other.transform.parent.gameObject.GetComponent<pickup>().Struck();
            }
            else if (other.name == "Tank")
            {
                // A tank adds 125 fuel, capped at maxFuel. For example, 150 + 125 = 275, which is
                // clamped to 200.
                fuelAmt += 125f;
                if (fuelAmt > maxFuel)
                {
                    fuelAmt = maxFuel;
                }
                UpdateFuelBar();
                other.transform.parent.gameObject.GetComponent<pickup>().Struck();
            }
        }

        void Lose()
        {
            // The throttle loop is stopped here because the ship is deactivated below, and its
            // Update no longer runs to stop the sound.
            AudioManager.Play("DD Hit Wall Gameover FX");
            if (AudioManager.IsPlaying("BA Throttle Loop (Layer2)"))
            {
                AudioManager.StopSound("BA Throttle Loop (Layer2)");
            }
            explosion.transform.position = this.transform.position; // Move these explosions to the player's position
            explosion.Play(); // Play the fancy explosion to indicate player lost
            this.gameObject.SetActive(false); // Doing this so that explosion can be seen otherwise the player is destroyed and precedes the explosions (visually)
            gm.Lost();
        }

        void UpdateFuelBar()
        {
            // The width scales linearly with fuel, and the fill is shifted left by half the lost
            // width. For example, with barWidth 4 and fuel 100, newWidth is 2 and the fill moves 1
            // to the left. The right cap moves by the full lost width of 2, so it follows the
            // fill's end.
            float newWidth = barWidth * fuelAmt / maxFuel;
            fuelBar.transform.localScale = new Vector3(newWidth, fuelBar.transform.localScale.y, fuelBar.transform.localScale.z);
            fuelBar.transform.localPosition = new Vector3(barXStart - (barWidth - newWidth) / 2f, fuelBar.transform.localPosition.y, fuelBar.transform.localPosition.z);
            fuelRight.localPosition = new Vector3(barRightXStart - (barWidth - newWidth), fuelRight.localPosition.y, fuelRight.localPosition.z);
            // The end pieces are toggled only when the fuel crosses zero, using activeSelf to
            // avoid setting them again every call.
            if (fuelAmt <= 0f && fuelLeft.activeSelf)
            {
                fuelRight.gameObject.SetActive(false);
                fuelLeft.SetActive(false);
            }
            else if (fuelAmt > 0f && !fuelLeft.activeSelf)
            {
                fuelRight.gameObject.SetActive(true);
                fuelLeft.SetActive(true);
            }
        }

        void FixedUpdate()
        {
            if (leftTouch)
            {
                // The bar is redrawn before the drain, so it shows the fuel level from before this
                // step. Each held thruster costs 0.05 per physics step, so holding both drains 0.1
                // per step.
                UpdateFuelBar();
                fuelAmt -= 0.05f;
            }
            if (rightTouch)
            {
                UpdateFuelBar();
                fuelAmt -= 0.05f;
            }
            // Lose deactivates the ship, which stops further FixedUpdate calls, so it runs only
            // once per empty tank.
            if (fuelAmt <= 0f)
            {
                UpdateFuelBar();
                Lose();
            }
        }

        void Update()
        {
            if (gm.paused)
            {
                // While paused in the tutorial, touches are read fresh each frame. The step
                // unpauses only on its exact input: 0 needs left only, 1 needs right only, and 2
                // needs both.
                if (TALNETRO.SceneManager.Instance.CheckTutorial())
                {
                    if (TALNETRO.SceneManager.Instance.IsTutorialReady())
                    {
                        leftTouch = false;
                        rightTouch = false;
                        CheckTouch();
                        if (TALNETRO.SceneManager.Instance.tutorialStep == 0)
                        {
                            if (leftTouch && !rightTouch)
                            {
                                _isTutorial = false;
                                leftTouch = true;
                                rightTouch = false;
                                // Switching the body back to Dynamic undoes the Static setting
                                // from WaitForUpdate, so physics resumes.
                                rigid.bodyType = RigidbodyType2D.Dynamic;
                                gm.paused = false;
                                ParticleSystem.MainModule main = leftParticles.main;
                                main.loop = true;
                                leftParticles.Play();
                            }
                        }
                        else if (TALNETRO.SceneManager.Instance.tutorialStep == 1)
                        {
                            if (!leftTouch && rightTouch)
                            {
                                _isTutorial = false;
                                leftTouch = false;
                                rightTouch = true;
                                rigid.bodyType = RigidbodyType2D.Dynamic;
                                gm.paused = false;
                                ParticleSystem.MainModule main = rightParticles.main;
                                main.loop = true;
                                rightParticles.Play();
                            }
                        }
                        else if (TALNETRO.SceneManager.Instance.tutorialStep == 2)
                        {
                            if (leftTouch && rightTouch)
                            {
                                _isTutorial = false;
                                leftTouch = true;
                                rightTouch = true;
                                rigid.bodyType = RigidbodyType2D.Dynamic;
                                gm.paused = false;
                                ParticleSystem.MainModule main = leftParticles.main;
                                main.loop = true;
                                leftParticles.Play();
                                ParticleSystem.MainModule main2 = rightParticles.main;
                                main2.loop = true;
                                rightParticles.Play();
                            }
                        }
                    }
                }
                return; // Game is paused do not run anything in here (this is like an if game is not paused)
            }
            // Ceiling at y = 80. The ship is snapped back and loses upward speed, but keeps its
            // sideways speed.
            if (this.transform.position.y > 80f)
            {
                rigid.velocity = new Vector2(rigid.velocity.x, 0f);
                this.transform.position = new Vector3(this.transform.position.x, 80f, this.transform.position.z);
            }
            // Outside the tutorial, input is re-read every frame. Inside it, CheckTouch is not
            // called, so the flags set when the step unpaused stay on and the ship keeps thrusting
            // until the step ends.
            if (!TALNETRO.SceneManager.Instance.CheckTutorial())
            {
                leftTouch = false;
                rightTouch = false;
                CheckTouch();
            }
            else
            {
                if (TALNETRO.SceneManager.Instance.tutorialStep == 0)
                {
                    // Each tutorial step ends on a position threshold: x > 1 for step 0, x < 4 for
                    // step 1, and y >= 72 for step 2. Clearing both flags cuts the thrust.
                    if (this.transform.position.x > 1f && !_isTutorial)
                    {
                        _isTutorial = true;
                        leftTouch = false;
                        rightTouch = false;
                        TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                        StartCoroutine(WaitForUpdate());
                    }
                }
                else if (TALNETRO.SceneManager.Instance.tutorialStep == 1)
                {
                    if (this.transform.position.x < 4f && !_isTutorial)
                    {
                        _isTutorial = true;
                        leftTouch = false;
                        rightTouch = false;
                        TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                        StartCoroutine(WaitForUpdate());
                    }
                }
                else if (TALNETRO.SceneManager.Instance.tutorialStep == 2)
                {
                    if (this.transform.position.y >= 72f && !_isTutorial)
                    {
                        _isTutorial = true;
                        leftTouch = false;
                        rightTouch = false;
                        TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                        StartCoroutine(WaitForUpdate());
                    }
                }
            }
            // The thrusters are applied every unpaused frame. MoveShipDown runs last and only acts
            // when neither thruster is on.
            ControlLeft();
            ControlRight();
            MoveShipDown();
        }

        IEnumerator WaitForUpdate()
        {
            // One second after a step ends, the ship is re-paused and frozen only if tutorialStep
            // is above zero at that moment. The in-game tutorial is then hidden.
            yield return new WaitForSeconds(1f);
            if (TALNETRO.SceneManager.Instance.tutorialStep > 0)
            {
                gm.paused = true;
                rigid.bodyType = RigidbodyType2D.Static;
            }      
            TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
        }

        /// <summary>
        /// This only ever sets the flags to true, so callers must clear them first.
        /// </summary>
        void CheckTouch()
        {
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                // On desktop, keys or the mouse can drive either side. A mouse held exactly at
                // mid-screen counts as right.
                if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.LeftShift) ||
                        (Input.GetMouseButton(0) && Input.mousePosition.x < Screen.width / 2f))
                {
                    leftTouch = true;
                }
                if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.RightShift) ||
                        (Input.GetMouseButton(0) && Input.mousePosition.x >= Screen.width / 2f))
                {
                    rightTouch = true;
                }
            }
            else
            {
                // On other devices, each touch drives the side of the screen it is on, so two
                // touches on one side equal one.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).position.x < Screen.width / 2f)
                    {
                        leftTouch = true;
                    }
                    else
                    {
                        rightTouch = true;
                    }
                }
            }
        }

        void ControlLeft()
        {
            if (leftTouch)
            {
                // The spin is pushed clockwise at 250 degrees per second and clamped to plus or
                // minus 25. At 60 fps that adds about 4.2 per frame, so the clamp is reached
                // within about 6 frames.
                rigid.angularVelocity -= 250f * Time.deltaTime;
                if (rigid.angularVelocity < -25f)
                {
                    rigid.angularVelocity = -25f;
                }
                else if (rigid.angularVelocity > 25f)
                {
                    rigid.angularVelocity = 25f;
                }
                float force = 750f * Time.deltaTime;
                // rot is -45°, so forceX is about -0.707 times the force, and negating it gives a
                // push up and to the right. At 60 fps the force is 12.5 per frame.
                float rot = -45f * Mathf.Deg2Rad;
                float forceX = Mathf.Sin(rot) * force;
                float forceY = Mathf.Cos(rot) * force;
                Vector2 forceDir = new Vector2(-1f * forceX, forceY);
                rigid.AddForce(forceDir);
                // main.loop serves as a flag for whether the thruster effect is running, so Play
                // and Stop are called only on changes.
                if (!leftParticles.main.loop)
                {
                    ParticleSystem.MainModule main = leftParticles.main;
                    main.loop = true;
                    leftParticles.Play();
                }
                // Starts the looping throttle layer plus a one-shot layer at half volume, but only
                // if the loop is not already playing.
                if (!AudioManager.IsPlaying("BA Throttle Loop (Layer2)"))
                {
                    AudioManager.PlayLoop("BA Throttle Loop (Layer2)", SoundType.SFX, 1f, false, 2f);
                    AudioManager.Play("BA Throttle (Layer1)", SoundType.SFX, 0.5f);
                }
            }
            else if (leftParticles.main.loop)
            {
                ParticleSystem.MainModule main = leftParticles.main;
                main.loop = false;
                leftParticles.Stop();
            }
        }

        void ControlRight()
        {
            if (rightTouch)
            {
                // Mirror of ControlLeft. The spin goes counter-clockwise, and with rot at +45° the
                // push is up and to the left.
                rigid.angularVelocity += 250f * Time.deltaTime;
                if (rigid.angularVelocity < -25f)
                {
                    rigid.angularVelocity = -25f;
                }
                else if (rigid.angularVelocity > 25f)
                {
                    rigid.angularVelocity = 25f;
                }
                float force = 750f * Time.deltaTime;
                float rot = 45f * Mathf.Deg2Rad;
                float forceX = Mathf.Sin(rot) * force;
                float forceY = Mathf.Cos(rot) * force;
                Vector2 forceDir = new Vector2(-1f * forceX, forceY);
                rigid.AddForce(forceDir);
                if (!rightParticles.main.loop)
                {
                    ParticleSystem.MainModule main = rightParticles.main;
                    main.loop = true;
                    rightParticles.Play();
                }
                if (!AudioManager.IsPlaying("BA Throttle Loop (Layer2)"))
                {
                    AudioManager.PlayLoop("BA Throttle Loop (Layer2)", SoundType.SFX, 1f, false, 2f);
                    AudioManager.Play("BA Throttle (Layer1)", SoundType.SFX, 0.5f);
                }
            }
            else if (rightParticles.main.loop)
            {
                ParticleSystem.MainModule main = rightParticles.main;
                main.loop = false;
                rightParticles.Stop();
            }
        }

        void MoveShipDown()
        {
            if (!leftTouch && !rightTouch)
            {
                // eulerAngles.z is in the range 0 to 360. Below 160 the ship spins clockwise back
                // toward 0, and above 160 it spins counter-clockwise toward 360. For example, z =
                // 30 at 60 fps sets the spin to about -16.7 degrees per second. Exactly 160 leaves
                // the spin unchanged.
                if (this.transform.rotation.eulerAngles.z != 0f)
                {
                    if (this.transform.rotation.eulerAngles.z < 160f)
                    {
                        rigid.angularVelocity = -1000f * Time.deltaTime;
                    }
                }
                if (this.transform.rotation.eulerAngles.z != 0f)
                {
                    if (this.transform.rotation.eulerAngles.z > 160f)
                    {
                        rigid.angularVelocity = 1000f * Time.deltaTime;
                    }
                }
                // The throttle loop is stopped only when neither thruster is held, so releasing
                // one side keeps the sound going.
                if (AudioManager.IsPlaying("BA Throttle Loop (Layer2)"))
                {
                    AudioManager.StopSound("BA Throttle Loop (Layer2)");
                }
            }
        }
    }
}
