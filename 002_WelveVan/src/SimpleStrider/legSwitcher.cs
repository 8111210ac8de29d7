/*
 * Spawns a jointed walker from a prefab and drives its leg hinge motors one step per input, ending
 * the run when the head sinks below a height that depends on speed. Start looks up scene objects
 * and tuning values, spawns the walker and freezes it. Scene pause and restart events switch the
 * bodies between static and dynamic, and a restart rebuilds the walker through ResetGame. Each
 * Update takes a step on input or on a timed tap, eases the top-leg anchors, raises the minimum
 * speed, pushes the head forward and levels it. On failure TurnOffControl makes the legs limp, and
 * the WaitThenRestart coroutine scores the run from this object's x position before handing over
 * to the game-over screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

namespace SimpleStrider
{
	public class legSwitcher : MonoBehaviour
	{
		/// <summary>
		/// Key passed with every queued ticket and to GameOver.
		/// </summary>
		string scoreEvent = "SimpleStrider-ScoreEvent";
		private Rigidbody2D head;
        private HingeJoint2D rightTop;
		private HingeJoint2D rightBottom;
		private HingeJoint2D leftTop;
		private HingeJoint2D leftBottom;
		private HingeJoint2D leftShoe;
		private HingeJoint2D rightShoe;
		private PhysicsMaterial2D lowFrict;
		private PhysicsMaterial2D highFrict;
		public GameObject loadSpider;
		private GameObject spider;
		/// <summary>
		/// Which leg TakeStep swings next. It is flipped after every step and reset to true in
		/// ResetGame, so the first step of a run always takes the right-leg branch.
		/// </summary>
		bool rightLegNext = true;
		/// <summary>
		/// True only in the frame where the tap timer rolls over. The timed driver in Update reads
		/// it.
		/// </summary>
		private bool tap;
		public bool stop;
		/// <summary>
		/// When true, Update steps on each timed tap instead of on input.
		/// </summary>
		private bool computer;
		/// <summary>
		/// Seconds since the last tap. MoveObject presets it to 0.5 or 0.05, so with tapInterval at
		/// 1 the next tap comes about 0.5 or 0.95 s later.
		/// </summary>
		private float timePassed = 0.5f;
		private float tapInterval = 1;
		/// <summary>
		/// Stays true until the first TakeStep. While it is set, Update skips the anchor easing and
		/// the forward assist.
		/// </summary>
		private bool firstClick = true;
		/// <summary>
		/// Seconds since the last step. Update uses it for the 0.1 s anchor easing.
		/// </summary>
		private float shiftTime;
		/// <summary>
		/// Target minimum horizontal head speed. It grows each frame up to tuning.maxMinVelocity,
		/// and it also scales the motor speeds and lowers the failure height.
		/// </summary>
		private float minVelocity = 5;
        private game g;
        private Animator endGameAnim;
        private TextMesh endGameLabel;
        private GameObject endGameSign;
        private GameObject fireworks;
		private bralenixMod tuning;
		public bool isTap {
			get {
				return tap;
			}
		}
		/// <summary>
		/// Strength of the forward assist. It drops every frame and is never clamped, so the assist
		/// check in Update also requires it to be positive.
		/// </summary>
		private float headForce;
		/// <summary>
		/// Allows one jump per run. WaitThenRestart also sets it once the jump window closes.
		/// </summary>
		bool usedJump;
		/// <summary>
		/// SpawnSpider fills these in this order: right top, right bottom, left top, left bottom,
		/// left shoe, right shoe. WaitThenRestart plays all six.
		/// </summary>
		private ParticleSystem[] jointParticles = new ParticleSystem[6];
		private ParticleSystem[] jumpParticles = new ParticleSystem[2];
		private GameObject jumpButton;
		public Sprite jumpUp;
		public Sprite jumpDown;
        public bool paused = true;

		/// <summary>
		/// Holds the final score as text, which is read back as an int for tickets and game over.
		/// </summary>
		private TALNETRO.EncryptedGameVariable _score = new TALNETRO.EncryptedGameVariable(ENCRYPTTYPE.INT);
		private UnityEngine.Camera _camera;
		private TALNETRO.BlurOptimizedCamera _blurCamera;

        /// <summary>
        /// Set when the tutorial pauses at step 0. The next unpause then takes the first step and
        /// pushes the head.
        /// </summary>
        private bool _needAddForce = false;

		/// <summary>
		/// Adds a blur component to the camera on this object, if there is one, and blurs it at
		/// once. OnRestart removes the blur.
		/// </summary>
		void Awake()
        {
            _camera = GetComponent<Camera>();
            if (_camera != null)
            {
                _blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
                if (_blurCamera != null)
                {
                    _blurCamera.Blur(0.01f);
                }
            }
        }

        /// <summary>
        /// Subscriptions paired with OnDisable, so a disabled component gets no pause or restart
        /// calls.
        /// </summary>
        void OnEnable()
        {
            Scene.onRestart += OnRestart;
            Scene.onPause += OnPause;
        }

        void OnDisable()
        {
            Scene.onRestart -= OnRestart;
            Scene.onPause -= OnPause;
        }

        /// <summary>
        /// Removes the blur and switches music to the ambience loop only if it is not already
        /// playing. It also clears any pending tutorial start before rebuilding the run.
        /// </summary>
        void OnRestart()
        {
            if (_blurCamera != null)
            {
                _blurCamera.UnBlur(0.5f);
            }

            if (!AudioManager.IsPlaying("SS Daytime Ambience LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("SS Daytime Ambience LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }
            _needAddForce = false;
            ResetGame();
        }

        /// <summary>
        /// Three cases. If the tutorial is at step 0, the first call forces a pause and shows the
        /// tutorial whatever isPause says; later calls in that state leave paused as it is. An
        /// unpause with a pending start takes the first step and pushes the head if the step is
        /// still 0. Otherwise paused just follows isPause. The bodies are then frozen or freed to
        /// match.
        /// </summary>
        void OnPause(bool isPause)
        {
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0)
            {
                if (!_needAddForce)
                {
                    paused = true;
                    _needAddForce = true;
                    SceneManager.Instance.ShowInGameTutorial(true);
                }
            }
            else if (!isPause && _needAddForce)
            {
                if (SceneManager.Instance.tutorialStep == 0)
                {
                    _needAddForce = false;
                    TakeStep(rightLegNext);
                    // The force is scaled by the frame time, so this one-frame push grows with the
                    // frame length.
                    head.GetComponent<Rigidbody2D>().AddForce(Vector2.right * Time.deltaTime * tuning.headForceAddToMakeSpeedFactor);
                }
                paused = isPause;
            }
            else
            {
                paused = isPause;
            }
            SetKinematic(paused);

        }

        /// <summary>
        /// Uses Static rather than Kinematic, so a paused walker does not move at all. The head and
        /// all six segments always share one body type.
        /// </summary>
        public void SetKinematic(bool toTrue)
        {
            RigidbodyType2D newBodyType = RigidbodyType2D.Dynamic;
            if (toTrue)
            {
                newBodyType = RigidbodyType2D.Static;
            }
            head.bodyType = newBodyType;
            rightBottom.GetComponent<Rigidbody2D>().bodyType = newBodyType;
            leftTop.GetComponent<Rigidbody2D>().bodyType = newBodyType;
            leftBottom.GetComponent<Rigidbody2D>().bodyType = newBodyType;
            rightTop.GetComponent<Rigidbody2D>().bodyType = newBodyType;
            leftShoe.GetComponent<Rigidbody2D>().bodyType = newBodyType;
            rightShoe.GetComponent<Rigidbody2D>().bodyType = newBodyType;


        }

		/// <summary>
		/// Every named object looked up here must exist, since each lookup result is used at once.
		/// </summary>
		void Start()
		{
			jumpButton = GameObject.Find("JumpSphere");
			jumpButton.GetComponent<SpriteRenderer>().sprite = jumpUp;
			fireworks = GameObject.Find("Fireworks");
			// Kept hidden until a run beats the best score.
			fireworks.SetActive(false);
            endGameAnim = GameObject.Find("EndGameMarker").GetComponent<Animator>();
            endGameLabel = GameObject.Find ("AnimSignText").GetComponent<TextMesh>();
            endGameSign = GameObject.Find("Distance_Sign");
            g = GetComponent<game>();
            lowFrict = Resources.Load("Low Friction") as PhysicsMaterial2D;
            highFrict = Resources.Load("High Friction") as PhysicsMaterial2D;

			tuning = GameObject.Find("Bralenix's Modifier").GetComponent<bralenixMod>();
			minVelocity = tuning.startMinVelocity;
			headForce = tuning.headForceAddToMakeSpeedFactor;
			// The new walker is frozen until the first step or unpause frees it.
			SpawnSpider();
			SetKinematic(true);
			if (!AudioManager.IsPlaying("SS Splash BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("SS Splash BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }
		}

        /// <summary>
        /// Builds a fresh walker and refreshes every body, joint and particle reference, so no
        /// reference points into an instance ResetGame destroyed. The walker is created at y = -100
        /// and moved to y = 6.25 only after all parts are configured.
        /// </summary>
        private void SpawnSpider()
        {

			spider = Instantiate(loadSpider, Vector3.down * 100, Quaternion.identity);
			head = spider.transform.Find("Head").gameObject.GetComponent<Rigidbody2D>();
			head.GetComponent<Rigidbody2D>().mass = tuning.headMass;
			head.GetComponent<Rigidbody2D>().gravityScale = tuning.headGravityScale;
			head.GetComponent<Rigidbody2D>().angularDrag = tuning.headAngularDrag;
			jumpParticles[0] = head.transform.Find("JumpParticles").gameObject.GetComponent<ParticleSystem>();
			jumpParticles[1] = head.transform.Find("JumpParticleBlast").gameObject.GetComponent<ParticleSystem>();
			rightTop = spider.transform.Find("RightLegTop").gameObject.GetComponent<HingeJoint2D>();
			rightTop.GetComponent<Rigidbody2D>().mass = tuning.rightLegTopMass;
			rightTop.GetComponent<Rigidbody2D>().gravityScale = tuning.rightLegTopGravityScale;
			rightBottom = spider.transform.Find("RightLegBottom").gameObject.GetComponent<HingeJoint2D>();
			rightBottom.GetComponent<Rigidbody2D>().mass = tuning.rightLegBottomMass;
			rightBottom.GetComponent<Rigidbody2D>().gravityScale = tuning.rightLegBottomGravityScale;
			leftTop = spider.transform.Find("LeftLegTop").gameObject.GetComponent<HingeJoint2D>();
			leftTop.GetComponent<Rigidbody2D>().mass = tuning.leftLegTopMass;
			leftTop.GetComponent<Rigidbody2D>().gravityScale = tuning.leftLegTopGravityScale;
			leftBottom = spider.transform.Find("LeftLegBottom").gameObject.GetComponent<HingeJoint2D>();
			leftBottom.GetComponent<Rigidbody2D>().mass = tuning.leftLegBottomMass;
			leftBottom.GetComponent<Rigidbody2D>().gravityScale = tuning.leftLegBottomGravityScale;
			leftShoe = spider.transform.Find("LeftShoe").gameObject.GetComponent<HingeJoint2D>();
			leftShoe.GetComponent<Rigidbody2D>().mass = tuning.leftShoeMass;
			leftShoe.GetComponent<Rigidbody2D>().gravityScale = tuning.leftShoeGravityScale;
			rightShoe = spider.transform.Find("RightShoe").gameObject.GetComponent<HingeJoint2D>();
			rightShoe.GetComponent<Rigidbody2D>().mass = tuning.rightShoeMass;
			rightShoe.GetComponent<Rigidbody2D>().gravityScale = tuning.rightShoeGravityScale;
			jointParticles[0] = rightTop.transform.Find("JointSpark").gameObject.GetComponent<ParticleSystem>();
			jointParticles[1] = rightBottom.transform.Find("JointSpark").gameObject.GetComponent<ParticleSystem>();
			jointParticles[2] = leftTop.transform.Find("JointSpark").gameObject.GetComponent<ParticleSystem>();
			jointParticles[3] = leftBottom.transform.Find("JointSpark").gameObject.GetComponent<ParticleSystem>();
			jointParticles[4] = leftShoe.transform.Find("JointSpark").gameObject.GetComponent<ParticleSystem>();
			jointParticles[5] = rightShoe.transform.Find("JointSpark").gameObject.GetComponent<ParticleSystem>();
			spider.GetComponent<striderImageChanger>().CheckAndUpdate();
			spider.transform.position = Vector3.up * 6.25f;
		}

		/// <summary>
		/// The sound plays on every call, but only the first call after a reset launches the head.
		/// Disabling both top hinges separates the legs from the head before the up-right force is
		/// applied.
		/// </summary>
		public void Jump()
		{
            AudioManager.Play("SS Eject", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
            if (usedJump)
			{
				return;
			}
			usedJump = true;
			rightTop.enabled = false;
			leftTop.enabled = false;
			// Restores the tuned head mass, because TurnOffControl set it to 25 before jumps
			// become possible.
			head.mass = tuning.headMass;
			head.AddForce((Vector2.up + Vector2.right) * 2500);
			jumpParticles[0].Play();
			jumpParticles[1].Play();
		}

		/// <summary>
		/// Jumping is blocked in the tutorial before step 2. Otherwise it casts a 3D physics ray
		/// from this camera through the mouse position. Only a hit on the jump object swaps the
		/// sprite and jumps; the true result stops Update from also taking a step.
		/// </summary>
		private bool CanJump()
		{

			if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep<2)
			{
				return false;
			}

			Camera cam = GetComponent<Camera>();
			Ray inputRay = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(inputRay, out hit))
			{
				if (hit.collider.gameObject == jumpButton)
				{
					jumpButton.GetComponent<SpriteRenderer>().sprite = jumpDown;
					Jump();
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// Tutorial step driven by input. Up to tutorial step 1 the tap timer restarts at 0.5,
        /// later at 0.05. The walker is then freed, steps, gets a push and flips legs, just as in
        /// normal play.
        /// </summary>
        private void MoveObject()
        {
            paused = false;
            SceneManager.Instance.FinishedStepTutorial(true);
            
            if (SceneManager.Instance.tutorialStep <= 1)
            {
                timePassed = 0.5f;
            }
            else
            {
 
                timePassed = 0.05f;
            }
            SetKinematic(false);
            TakeStep(rightLegNext);
            head.GetComponent<Rigidbody2D>().AddForce(Vector2.right * Time.deltaTime * tuning.headForceAddToMakeSpeedFactor);
            rightLegNext = !rightLegNext;
            tap = false;
        }

		/// <summary>
		/// The order matters. A paused frame only handles tutorial input. After a failure, only the
		/// jump check runs. Otherwise the frame runs the tap timer, the step, the anchor easing,
		/// the failure check and the speed control.
		/// </summary>
		void Update()
		{
            if (paused)
            {
                if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady() &&  g.IsEnter())
                {
                    Debug.Log(" g.IsEnter() " + g.IsEnter());
                    MoveObject();
                }
                return;
     
            }
            if (!paused)
            {
                GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
            }
			if (stop)
			{
				if (g.IsEnter())
				{
                    Debug.Log(" g.IsEnter() " + g.IsEnter());
					striderParticleSpawn headSpawn = head.gameObject.GetComponent<striderParticleSpawn>();
					if (headSpawn.useIt)
					{
						CanJump ();
					}
				}
				return;
			}

            if (paused) return;
			tap = false;
			timePassed += Time.deltaTime;
			// With tapInterval at 1, tap is true for one frame about once a second.
			if (timePassed > tapInterval)
			{
				tap = true;
				timePassed = 0;
			}


            // Input steps happen here only when the tutorial is off and both step counters are 0.
            // During the tutorial, MoveObject steps instead.
            if (!SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0 && SceneManager.Instance.maxTutorialStep == 0)
            {
                if ((g.IsEnter() && !computer) || (computer && tap))
                {
                    Debug.Log(" g.IsEnter() " + g.IsEnter());
                    if (!CanJump())
                    {
                        TakeStep(rightLegNext);
                        rightLegNext = !rightLegNext;
                    }
                }
            }
			// For 0.1 s after a step, the top anchors slide from their tuned offsets. With
			// rightLegNext true and shiftTime 0.05, the left anchor y is leftLegDownYOffset + 0.1
			// and the right is rightLegUpYOffset - 0.1. After that they hold fixed offsets.
			if (!firstClick)
			{
				shiftTime += Time.deltaTime;
				if (shiftTime < 0.1f)
				{
					if (rightLegNext)
					{
						leftTop.connectedAnchor = new Vector2(-0.25f, tuning.leftLegDownYOffset + shiftTime * 2);
						rightTop.connectedAnchor = new Vector2(0.25f, tuning.rightLegUpYOffset - shiftTime * 2);
					}
					else
					{
						leftTop.connectedAnchor = new Vector2(-0.25f, tuning.leftLegUpYOffset - shiftTime * 2);
						rightTop.connectedAnchor = new Vector2(0.25f, tuning.rightLegDownYOffset + shiftTime * 2);
					}
				}
				else
				{
					if (rightLegNext)
					{
						leftTop.connectedAnchor = new Vector2(-0.25f, tuning.leftLegUpYOffset);
						rightTop.connectedAnchor = new Vector2(0.25f, tuning.rightLegDownYOffset);
					}
					else
					{
						leftTop.connectedAnchor = new Vector2(-0.25f, tuning.leftLegDownYOffset);
						rightTop.connectedAnchor = new Vector2(0.25f, tuning.rightLegUpYOffset);
					}
				}
			}
			// The failure height falls as minVelocity rises, but never below endFailureYThreshold.
			// For example, with a start of -2, a rate of 1, a start speed of 5 and minVelocity at
			// 15: -2 - (10 / 20) * 1 = -2.5.
			float thresholdY = tuning.startFailureYThreshold - ((minVelocity - tuning.startMinVelocity) / 20) * tuning.failureThresholdIncreaseRate;
			if (thresholdY < tuning.endFailureYThreshold)
			{
				thresholdY = tuning.endFailureYThreshold;
			}
			// Setting stop sends later frames into the early stop branch, so the coroutine starts
			// once per failure.
			if (head.transform.position.y < thresholdY)
			{
                if (AudioManager.IsPlaying("SS Rocks LOOP", SoundType.SFX))
                {
                    AudioManager.StopSound("SS Rocks LOOP");
                }
				stop = true;
                TurnOffControl();
				StartCoroutine(WaitThenRestart());
			}
			// For example, at 0.5 per second the minimum speed rises by 5 over 10 seconds, then
			// caps at maxMinVelocity.
			minVelocity += Time.deltaTime * tuning.velocityIncreasePerSecond;
			if (minVelocity > tuning.maxMinVelocity)
			{
				minVelocity = tuning.maxMinVelocity;
			}
			headForce -= Time.deltaTime * tuning.headForceDecreasePerSecond;
			if (!firstClick)
			{
				// The push applies only when the head moves forward but slower than the minimum. A
				// stalled or backward-moving head gets no help.
				if (head.GetComponent<Rigidbody2D>().velocity.x < minVelocity)
				{
					if (head.GetComponent<Rigidbody2D>().velocity.x > 0 && headForce > 0)
					{
						head.GetComponent<Rigidbody2D>().AddForce(Vector2.right * Time.deltaTime *  headForce);
					}
				}
			}
			// eulerAngles.z lies in [0, 360), so this maps it to a signed angle. 350 becomes -10
			// and 20 stays 20. The torque is then proportional and opposite, turning the head back
			// toward 0.
			float headAngle = head.transform.rotation.eulerAngles.z;
			if (Mathf.Abs(headAngle - 360) < headAngle)
			{
				headAngle -= 360;
			}
			head.AddTorque(headAngle * -tuning.headAngleCorrectionalTorqueFactor);
		}

		/// <summary>
		/// Plays the failure effects and opens a jump window while the head effect's useIt flag is
		/// true. It then scores the run, shows the result for 4 s and calls GameOver. Both checks
		/// of stop after a wait end the coroutine if ResetGame ran in between.
		/// </summary>
		IEnumerator WaitThenRestart()
		{

			SceneManager.Instance.GameIsAlreadyOver = true;
            for (int i = 0; i < 6; i++)
			{
				// Each spark faces up with a random start delay of 0 to 1 s, so the six do not
				// fire together.
				jointParticles[i].transform.rotation = Quaternion.identity;
				ParticleSystem.MainModule psMain  = jointParticles[i].main;
				psMain.startDelay = Random.Range(0,1.0f);
				jointParticles[i].Play();
			}
			striderParticleSpawn headSpawn = head.gameObject.GetComponent<striderParticleSpawn>();
			headSpawn.useIt = true;
			yield return new WaitForSeconds(0.5f);
			if (!stop)
			{
				yield break;
			}
			// Waits one frame at a time while useIt stays true; the jump branch in Update is live
			// for the same span.
			while (headSpawn.useIt)
			{
				yield return null;
			}
			usedJump = true;
			yield return new WaitForSeconds(0.5f);
			// The cast truncates toward zero. For example, an x of 253 with goalAmt 10 gives 25.
			int newScore = (int)(this.transform.position.x / g.goalAmt);
            if (!AudioManager.IsPlaying("SS Score BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("SS Score BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);

            }
			_score.EncryptedVariable = string.Empty + newScore;
			// Ticket count is floor(score × factor). For example, a score of 25 with a factor of
			// 0.2 queues 5 tickets, each carrying the full score.
			int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
			if (scoreTicketAmount > 0)
			{
				for (int i = 0; i < scoreTicketAmount; ++i)
				{
					ScoreManager.Instance.QueueGameTickets(scoreEvent, _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID);
				}
			}
			// The comparison runs before SetScore, against the best score stored up to now.
			// Fireworks are moved to this object's x.
			if (newScore > g.bestScore)
			{
				fireworks.SetActive(true);
				fireworks.transform.position = new Vector3(transform.position.x, fireworks.transform.position.y, fireworks.transform.position.z);
                AudioManager.Play("SS Firework", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
			}
			g.SetScore(newScore);
            // The sign is hidden when the score is a multiple of 10, including 0.
            if (newScore % 10 == 0)
            {
                endGameSign.SetActive(false);
            }
            else
            {
                endGameSign.SetActive(true);
            }
            endGameLabel.text = string.Empty + newScore;
			// Moves the marker along its own right axis by the x gap. When the marker is
			// unrotated, this lines it up with this object.
			endGameAnim.transform.Translate(Vector3.right * (this.transform.position.x - endGameAnim.transform.position.x));
            endGameAnim.Play("Play Animation");
			yield return new WaitForSeconds(4f);
			if (!stop)
			{
				yield break;
			}
			if (fireworks.activeSelf)
			{
				fireworks.SetActive(false);
			}

            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;  
			SceneManager.Instance.GameOver(_score, scoreEvent);
		}

		/// <summary>
		/// Returns run state to its starting values and replaces the walker with a fresh one. With
		/// timePassed at 0, the first timed tap comes after about 1 s. stop is cleared only after
		/// the new walker exists.
		/// </summary>
		private void ResetGame()
		{
			GamePlayTracker.Instance.StartTrackinNewGame();
            endGameAnim.Play("Inactive");
			paused = false;
			firstClick = true;
			minVelocity = tuning.startMinVelocity;
			headForce = tuning.headForceAddToMakeSpeedFactor;
			rightLegNext = true;
			timePassed = 0;
			Destroy(spider.gameObject);
			SpawnSpider();
			stop = false;
			usedJump = false;
			jumpButton.GetComponent<SpriteRenderer>().sprite = jumpUp;
            g.ResetGame();
        }
        /// <summary>
        /// Returns zero before any walker exists, otherwise the head position.
        /// </summary>
        public Vector3 spiderPos()
        {
            if (spider == null)
            {
                return Vector3.zero;
            }
          return   head.transform.position;
        }

		/// <summary>
		/// Selects which hinge SetupMotor writes.
		/// </summary>
		private enum LegSegment
		{
			RightTop,
			RightBottom,
			RightShoe,
			LeftTop,
			LeftBottom,
			LeftShoe
		}

		/// <summary>
		/// Picks one of three motor sets: the first step, right-leg-forward steps and
		/// left-leg-forward steps. In each set the backward leg's shoe gets high friction and the
		/// forward shoe low friction. shiftTime is reset to restart the anchor easing.
		/// </summary>
		private void TakeStep(bool right)
		{
			if (right)
			{
                AudioManager.Play("SS Step Left", SoundType.SFX, 0.7f, null, false, false, false, 2f, 2f, 1f);
			}
			else {
                AudioManager.Play("SS Step Right", SoundType.SFX, 0.7f, null, false, false, false, 2f, 2f, 1f);
            }
			// The first step must start with the right leg forward; rightLegNext starts true, so
			// the other branch is not expected.
			if (firstClick)
			{
				firstClick = false;
				if (right)
				{
					SetupMotor(LegSegment.RightTop, tuning.firstClickRightLegForwardTopSectionSpeed, tuning.firstClickRightLegForwardTopSectionForce);
					SetupMotor(LegSegment.RightBottom, tuning.firstClickRightLegForwardBottomSectionSpeed, tuning.firstClickRightLegForwardBottomSectionForce);
					SetupMotor(LegSegment.LeftTop, tuning.firstClickLeftLegBackwardTopSectionSpeed, tuning.firstClickLeftLegBackwardTopSectionForce);
					SetupMotor(LegSegment.LeftBottom, tuning.firstClickLeftLegBackwardBottomSectionSpeed, tuning.firstClickLeftLegBackwardBottomSectionForce);
					leftShoe.GetComponent<Rigidbody2D>().mass = tuning.firstClickLeftShoeMass;
					rightShoe.GetComponent<Rigidbody2D>().mass = tuning.firstClickRightShoeMass;
					leftShoe.GetComponent<Collider2D>().sharedMaterial = highFrict;
					rightShoe.GetComponent<Collider2D>().sharedMaterial = lowFrict;
					shiftTime = 0;
				}
				else
				{
					Debug.Log("problem");
				}
			}
			else
			{
				if (right)
				{
					SetupMotor(LegSegment.RightTop, tuning.oddClickRightLegForwardTopSectionSpeed, tuning.oddClickRightLegForwardTopSectionForce);
					SetupMotor(LegSegment.RightBottom, tuning.oddClickRightLegForwardBottomSectionSpeed, tuning.oddClickRightLegForwardBottomSectionForce);
					SetupMotor(LegSegment.LeftTop, tuning.oddClickLeftLegBackwardTopSectionSpeed, tuning.oddClickLeftLegBackwardTopSectionForce);
					SetupMotor(LegSegment.LeftBottom, tuning.oddClickLeftLegBackwardBottomSectionSpeed, tuning.oddClickLeftLegBackwardBottomSectionForce);
					leftShoe.GetComponent<Rigidbody2D>().mass = tuning.oddClickLeftShoeMass;
					rightShoe.GetComponent<Rigidbody2D>().mass = tuning.oddClickRightShoeMass;
					leftShoe.GetComponent<Collider2D>().sharedMaterial = highFrict;
					rightShoe.GetComponent<Collider2D>().sharedMaterial = lowFrict;
					shiftTime = 0;
				}
				else
				{
					SetupMotor(LegSegment.RightTop, tuning.evenClickRightLegBackwardTopSectionSpeed, tuning.evenClickRightLegBackwardTopSectionForce);
					SetupMotor(LegSegment.RightBottom, tuning.evenClickRightLegBackwardBottomSectionSpeed, tuning.evenClickRightLegBackwardBottomSectionForce);
					SetupMotor(LegSegment.LeftTop, tuning.evenClickLeftLegForwardTopSectionSpeed, tuning.evenClickLeftLegForwardTopSectionForce);
					SetupMotor(LegSegment.LeftBottom, tuning.evenClickLeftLegForwardBottomSectionSpeed, tuning.evenClickLeftLegForwardBottomSectionForce);
					leftShoe.GetComponent<Rigidbody2D>().mass = tuning.evenClickLeftShoeMass;
					rightShoe.GetComponent<Rigidbody2D>().mass = tuning.evenClickRightShoeMass;
					leftShoe.GetComponent<Collider2D>().sharedMaterial = lowFrict;
					rightShoe.GetComponent<Collider2D>().sharedMaterial = highFrict;
					shiftTime = 0;
				}
			}
		}

		/// <summary>
		/// Makes the legs limp. The top hinges get ±90° limits, all four motors and the bottom
		/// limits are turned off, and both shoes slide. The head becomes 25 mass units, and both
		/// top anchors move to the same height.
		/// </summary>
		private void TurnOffControl()
		{

			JointAngleLimits2D b = new JointAngleLimits2D();
			b.max = 90;
			b.min = -90;
			rightTop.limits = b;
			leftTop.limits = b;
			leftShoe.GetComponent<Collider2D>().sharedMaterial = lowFrict;
			rightShoe.GetComponent<Collider2D>().sharedMaterial = lowFrict;
			leftBottom.useMotor = false;
			rightBottom.useMotor = false;
			leftTop.useMotor = false;
			rightTop.useMotor = false;

			head.mass = 25;
			leftTop.connectedAnchor = new Vector2(-0.25f, -0.5f);
			rightTop.connectedAnchor = new Vector2(0.25f, -0.5f);
			leftBottom.useLimits = false;
			rightBottom.useLimits = false;
		}

		/// <summary>
		/// Motor speed scales with how far minVelocity has grown. For example, speed 100 at rate 1
		/// with minVelocity 7.5 and start 5 gives 150. Only the motor settings change; useMotor is
		/// left as it is.
		/// </summary>
		private void SetupMotor(LegSegment leg, float speed, float torque)
		{
			JointMotor2D motor = new JointMotor2D();
			motor.maxMotorTorque = torque;
			motor.motorSpeed = speed * tuning.legSpeedIncreaseRate * minVelocity / tuning.startMinVelocity;
			if (leg == LegSegment.LeftBottom)
			{
				leftBottom.motor = motor;
			}
			else if (leg == LegSegment.RightBottom)
			{
				rightBottom.motor = motor;
			}
			else if (leg == LegSegment.LeftTop)
			{
				leftTop.motor = motor;
			}
			else if (leg == LegSegment.RightTop)
			{
				rightTop.motor = motor;
			}
			else if (leg == LegSegment.LeftShoe)
			{
				leftShoe.motor = motor;
			}
			else if (leg == LegSegment.RightShoe)
			{
				rightShoe.motor = motor;
			}
		}
	}
}
