/*
 * Runs one round of a downward-scrolling game and scores a point for each further drop of the
 * ship. Lost ends the round through End, which queues tickets scaled from the score. Scene restart
 * and pause events arrive through subscriptions made in OnEnable. OnRestart resets the score, the
 * ship and the obstacles, while OnPause switches the ship's Rigidbody2D between Static and
 * Dynamic, with special handling for tutorial step 0.
 */
using UnityEngine;
using System.Collections;
using TALNETRO;

namespace n1969
{
	public class gameManager : MonoBehaviour {
		private const float START_TUTORIAL_POS = 60;

		public const string KEY_1 = "KEY_1_PLACEHOLDER";
		public const string KEY_2 = "KEY_2_PLACEHOLDER";

		private scrollManager sm;
		private TextMesh scoreDisplay;
		private string scoreEvent = "eid_1969_v1_2";
		private float nextPoint;
		private Transform player;
		private Vector3 playerStart;
		public bool paused = true;
		/// <summary>
		/// The score is stored as decimal text in an encrypted variable, read back with
		/// GetDecryptedInt and written by assigning a string.
		/// </summary>
		private EncryptedGameVariable scoreNum = new EncryptedGameVariable(ENCRYPTTYPE.INT);

		private Rigidbody2D  _rigidBody;
		private bool		 _isRestart;

		private Camera 					 _camera;
		private BlurOptimizedCamera 	 _blurCamera;

		void 	Awake()
		{
			_camera = GetComponent<Camera> ();

			if (_camera != null) {
				_blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
				if (_blurCamera != null) {
					_blurCamera.Blur (0.01f);
				}
			}
		}

		void 	OnEnable()
		{
			TALNETRO.Scene.onRestart 	+= OnRestart;
			TALNETRO.Scene.onPause 		+= OnPause;
		}

		void 	OnDisable()
		{
			TALNETRO.Scene.onRestart 	-= OnRestart;
			TALNETRO.Scene.onPause 		-= OnPause;
		}

		void OnRestart()
		{
			if (!AudioManager.IsPlaying ("BA Gameplay BGM Loop", SoundType.MUSIC)) {
				AudioManager.StopSoundOfType (SoundType.MUSIC);
				AudioManager.PlayLoop ("BA Gameplay BGM Loop", SoundType.MUSIC, 0.5f, false, 2f);
			}
			
			if (_blurCamera != null) {
				_blurCamera.UnBlur (0.5f);
			}

			RestartGame ();
		}

		void OnPause	(bool isPause)
		{
			// The rigidbody is cached lazily, both here and in RestartGame, because either method
			// may run first.
			if (_rigidBody == null) {
				_rigidBody 	= player.GetComponent<Rigidbody2D> ();
			}
			
			// During tutorial step 0 the game stays paused whatever isPause says. The body then
			// stays Dynamic only while the tutorial bar is hidden, which lets the ship fall.
			if (SceneManager.Instance.CheckTutorial () && SceneManager.Instance.tutorialStep == 0) {
				paused = true;
				player.gameObject.GetComponent<shipController>().SetCharacter();
			}
			else {
				paused 		= isPause;
			}
			
			if (paused) {
				if (SceneManager.Instance.CheckTutorial () && SceneManager.Instance.tutorialStep == 0) {
					if (SceneManager.Instance.isShowTutBar) {
						_rigidBody.bodyType 	= RigidbodyType2D.Static;
					}
					else {
						_rigidBody.bodyType 	= RigidbodyType2D.Dynamic;
					}
				}
				else {
					_rigidBody.bodyType 	= RigidbodyType2D.Static;
				}
			}
			else {
				player.gameObject.GetComponent<shipController>().SetCharacter();
				_rigidBody.bodyType 	= RigidbodyType2D.Dynamic;
			}
		}

		void Start()
		{
			if (!AudioManager.IsPlaying ("BA Splash Loop BGM A", SoundType.MUSIC)) {
				AudioManager.StopSoundOfType (SoundType.MUSIC);
				AudioManager.PlayLoop ("BA Splash Loop BGM A", SoundType.MUSIC, 0.5f, false, 2f);
			}
			
			sm 				= GetComponent<scrollManager>();
			scoreDisplay 	= GameObject.Find("Score Number").GetComponent<TextMesh>();
			player 			= GameObject.Find("PlayerShip").transform;
			playerStart 	= player.transform.position;
			// The first point is scored once the ship is 5 units below its start, and each later
			// point needs 10 more. For example, a start at y 0 scores at -5, -15 and -25.
			nextPoint 		= player.position.y - 5;
		}

		public void Lost()
		{
			// This guard stops a second Lost call from starting another End coroutine.
			if (SceneManager.Instance.GameIsAlreadyOver)
				return;
			
			StartCoroutine(End());
		}

		IEnumerator End()
		{
			SceneManager.Instance.GameIsAlreadyOver = true;
			if (!AudioManager.IsPlaying ("BA Score Bgm Loop", SoundType.MUSIC)) {
				AudioManager.StopSoundOfType (SoundType.MUSIC);
				AudioManager.PlayLoop ("BA Score Bgm Loop", SoundType.MUSIC, 0.5f, false, 2f);
			}

			yield return (new WaitForSeconds (0.5f));
			
			// The ticket count is the score times ScoreEventFactor, floored. For example, score 7
			// with factor 0.5 queues 3 entries, and each entry carries the full score.
			int scoreTicketAmount = Mathf.FloorToInt (scoreNum.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
			
			if (scoreTicketAmount > 0) {
				for (int i = 0; i < scoreTicketAmount; i++) {
					ScoreManager.Instance.QueueGameTickets (scoreEvent, scoreNum.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
				}
			}
			
			GamePlayTracker.Instance.GameScore = scoreNum.GetDecryptedInt;
			
			SceneManager.Instance.GameOver(scoreNum, scoreEvent);
		}

		void RestartGame()
		{
			GamePlayTracker.Instance.StartTrackinNewGame ();

			scoreNum.EncryptedVariable = "0";
			scoreDisplay.text = "0";

			player.transform.position = playerStart;
			nextPoint = player.position.y - 5;

			// Passing false re-lays the obstacles, except when this call comes directly after the
			// setup in Start, which scrollManager skips once.
			sm.SetupObstacles(false);
			player.gameObject.GetComponent<shipController>().Reset();
			player.gameObject.SetActive(true);
			
			if (_rigidBody == null) {
				_rigidBody 	= player.GetComponent<Rigidbody2D> ();
			}

			_rigidBody.bodyType 	= RigidbodyType2D.Dynamic;
			
			paused					= false;
			_isRestart				= true;
		}


		// Update is called once per frame
		void Update () 
		{
			if (_isRestart && paused) {
				if (SceneManager.Instance.CheckTutorial () && SceneManager.Instance.tutorialStep == 0) {
					// While paused after a restart, this runs each frame. The first time the ship
					// is at or below y 60 and not already Static, the ship is frozen, the flag is
					// cleared and ShowInGameTutorial is called.
					if (player.position.y <= START_TUTORIAL_POS && _rigidBody.bodyType != RigidbodyType2D.Static) {
						_isRestart  = false;
						_rigidBody.bodyType 	= RigidbodyType2D.Static;

						SceneManager.Instance.ShowInGameTutorial (false);
					}
				}
			}

			if (!paused) {
				GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
			}

			// Scoring is checked even while paused, and at most one point is added per frame.
			if (player.position.y < nextPoint) 
			{

				int val = scoreNum.GetDecryptedInt + 1;
				scoreNum.EncryptedVariable = "" + val;
				scoreDisplay.text = "" + val;
				nextPoint -= 10;
			}
		}

	}
}
