using UnityEngine;
using TALNETRO;
using DB;


namespace TALNETRO.MiniGame
{
    /// <summary>
    /// Brain Battle game manager. Most overrides pass straight to TalnetroMiniGameManager; this
    /// class adds the per-game settings, the score-factor resets and the fixed ticket event key.
    /// </summary>
    public class GameManager : TalnetroMiniGameManager
    {
        void Awake()
        {
            // Per-game settings are assigned here and again in OnEnable, so they are in place both
            // before and after the base setup runs.
            _pureScoreTicketEvent = "GameBrainBattle-ScoreEvent";
            _allowBannerAds = false;
            _backgroundMusicPath = string.Empty;
        }

        // Get Initial Values and set up Game Environment
        void OnEnable()
        {
            // The score factor is put back to "1.0" before the base runs. The value is stored as a
            // string in the encrypted holder.
            _scoreEventFactor.EncryptedVariable = "1.0"; // Setting score factor back up to normal
            base.OnEnable();
            // These are reassigned after base.OnEnable, so the values here win over anything the
            // base sets during enable.
            _pureScoreTicketEvent = "GameBrainBattle-ScoreEvent";
            _allowBannerAds = false;
            _backgroundMusicPath = string.Empty;
        }

        void OnDisable()
        {
            // Reset before the base teardown so the next session starts from a factor of 1.0.
            _scoreEventFactor.EncryptedVariable = "1.0"; // Setting score factor back up to normal
            base.OnDisable();
        }

        #region Abstract Class Method Implementations
        /// <summary>
        /// Only tutorial step 0 has a condition: it counts as complete once the score is non-zero.
        /// Every other step returns true at once.
        /// </summary>
        public bool TutorialStepComplete()
        {
            int step = _talnetroGameConnector.GetCurrentTutorialStep();
            if (step == 0)
            {
                if (GameScore == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When we reach the main menu, some games update some values (sounds, graphics, etc).
        /// </summary>
        public void MainMenuUpdateEffect()
        {

        }

        public void ForceGameFeaturesForTutorial()
        {

        }

        public void SetUpNextTutorialStep()
        {
        }

        public void StartTutorial()
        {
        }

        public void GameUpdate()
        {
            if (InteractionAllowed())
            {
            }
        }

        public void TutorialCompletedSuccessfully()
        {
        }
        #endregion

        #region Starting/Stopping Game Methods
        public override void PauseGame(bool isPause)
        {
            base.PauseGame(isPause);
        }
        public override void StartGame()
        {
            _scoreEventFactor.EncryptedVariable = "1.0"; // Setting score factor back up to normal
            base.StartGame();
        }
        public override void RestartGame()
        {
            _scoreEventFactor.EncryptedVariable = "1.0"; // Setting score factor back up to normal
            base.RestartGame();
        }
        public override void QuitGame()
        {
            base.QuitGame();
            Debug.Log("***** CALLING QuitGame");
        }

        public override void ShowLevelMenu()
        {
            base.ShowLevelMenu();
        }

        public override void RetryLevel()
        {
            base.RetryLevel();
        }

        public override void NextLevel()
        {
            base.NextLevel();
        }

        public override void ForceGameSelectionScene()
        {
            base.ForceGameSelectionScene();
        }
        #endregion

        #region Score and rewards methods and coroutines
        public override void GameOver()
        {
            // The round's score is kept only while _gameOver is still false when this runs, before
            // base.GameOver.
            if (!_gameOver)
            {
                AwardScoreTickets(_score.GetDecryptedInt, -1);
            }
            base.GameOver();
            // The End coroutine is started on every call, whether or not the score was just
            // kept.
            StartCoroutine(End(0, string.Empty));
        }

        /// <summary>
        /// Remove a game effect (sounds, timers)
        /// </summary>
        public void GameOverCleanUp()
        {

        }

        /// <summary>
        /// This will increase your game score.
        /// </summary>
        /// <param name="value">The value by which you want to increase your game's score by.</param>
        public void IncreaseScore(int value = 1, Vector3 tilePosition = new Vector3())
        {
            // tilePosition is not passed on; only value reaches the base.
            base.IncreaseScore(value);
        }

        public void AwardTickets(int points = 0, Vector3 pos = default(Vector3))
        {
            // points and pos are ignored. Every call fires the same key at the origin, worth 5
            // tickets per the table.
            AwardTicketEvent("GameBrainBattle-TicketEvent", default(Vector3), true);
        }

        public void CharacterChanged()
        {
            // The character enum is stored as its underlying int.
            _currentCharacterIndex = (int)PlayerProfile.currentCharacter;
        }

        public void AwardSpecialCurrency()
        {
        }

        public void ActionAfterInGameInterstitial() { }
        public void ActionAfterInGameVideo() { }
        #endregion

    }
}
