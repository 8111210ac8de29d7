/*
 * Runs a staged score reveal driven by the animator's "Step" integer. Init loads the in-game
 * tickets and score, computes a bonus-adjusted total from PlayerProfile multipliers, and primes
 * the text and level slider. WaitForNextStep and UpdateLevelSlider each start a timed coroutine
 * that calls PlayStep, which raises the step and plays the matching "Open" animation. At step 1,
 * ticket icons also fly to the strip bar. After step 3 the static onScoreUpdate event fires.
 * PlayLastTotalScore jumps straight to the final step using the remembered last values.
 */
using UnityEngine;
using System.Collections;
using TALNETRO;

[RequireComponent(typeof(Animator))]
public class ScoreBoard : MonoBehaviour
{
    public delegate void OnScoreUpdate();
    public static event OnScoreUpdate onScoreUpdate;
    private const float WAIT_TIME = 0.25f;
    private const int MAX_STEP = 3;

    public Animator myAnimator;
    public AutoActiveParticle scoreParticle;
	public string particleName;
	public AutoUpdateTextField autoUpdateText;
    public LevelSlider levelSlider;
    public TotalScore totalScore;

    private int _step = 0;
    private long _inGameTickets = 0;
    private long _inGameScores = 0;
    private long _inGameLastScores = 0;
    private long _inGameAddedTicket = 0;
    private long _inGameTotalScores = 0;
    private long _inGameLastTotalScores = 0;
    /// <summary>
    /// A value of -1 means Init has not computed the bonus yet; ResetHighScore puts it back to -1.
    /// </summary>
    private long _characterBonusTickets = -1;
    private Camera _uiCamera;

    public long CharacterBonusTicket { get { return _characterBonusTickets; } }
    public long totalTickets { get { return _inGameTotalScores; } }

    void Awake() 
    {
		if (scoreParticle == null) 
		{
			// The true argument also searches inactive children, and the first match found is
			// used.
			GameObject _obj = GameObject.Find(particleName);
			if (_obj != null) 
				scoreParticle = _obj.GetComponentsInChildren<AutoActiveParticle>(true)[0];
		}
		if (scoreParticle == null)
			scoreParticle = ForegroundManager.Instance.ticketParticleScore;

        // The particle starts hidden; it is shown during step 1 and hidden again after each wait.
        if (scoreParticle != null)
            scoreParticle.ToggleParticle(false);

		if (_uiCamera == null) 
		{
			GameObject _obj = GameObject.Find("Midground/MidgroundCamera");
			if (_obj != null) 
				_uiCamera = _obj.GetComponent<Camera>();
		}
    }

    public void ResetHighScore()
    {
        _step = 0;
        _inGameTickets = 0;
        _inGameScores = 0;
        _inGameLastScores = 0;
        _inGameAddedTicket = 0;
        _inGameTotalScores = 0;
        _inGameLastTotalScores = 0;
        _characterBonusTickets = -1;
    }

    public void Init(long ingameTicket, long ingameScore)
    {
        _step = 0;
		myAnimator.SetInteger("Step", _step);

		_inGameTickets = ingameTicket;
		_inGameScores = ingameScore;
		// A zero score leaves the previous value in place, so PlayLastTotalScore can still show
		// the last nonzero result.
		if (_inGameScores != 0)
		    _inGameLastScores = _inGameScores;

		totalScore.Init(_inGameScores);

        long _tempLastTicket = totalScore.allTickets + _inGameTickets;
        // Each part is multiplied and rounded up separately. For example, allTickets 10 with
        // BonusScores 1.5 gives 15, and tickets 3 with BonusTickets 1.2 gives ceil(3.6) = 4, so
        // the total is 19.
        _inGameTotalScores = Mathf.CeilToInt(totalScore.allTickets * PlayerProfile.BonusScores) + Mathf.CeilToInt(_inGameTickets * PlayerProfile.BonusTickets);
        _inGameAddedTicket = _inGameTotalScores - _inGameScores;
        // This is the gain over the unmultiplied sum; with the numbers above it is 19 - (10 + 3) =
        // 6.
        _characterBonusTickets = _inGameTotalScores - _tempLastTicket;
        autoUpdateText.UpdateAverageTicket(_inGameAddedTicket, false);
        
        // The last total is remembered only when both values are nonzero.
        if (_inGameTotalScores != 0 && totalScore.allTickets != 0)
            _inGameLastTotalScores = _inGameTotalScores;

        levelSlider.Init();
    }

    public void WaitForNextStep()
    {
        if (_step == 1)
        {
            AudioManager.Play("Audio/SFX/Shell/Ticket", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1.0f);
            scoreParticle.ToggleParticle(true);
            autoUpdateText.UpdateAverageTicket(_inGameTotalScores, true);
            totalScore.HideBooster();

            if (_uiCamera == null)
            {
                GameObject _obj = GameObject.Find("Midground/MidgroundCamera");
                if (_obj != null)
                    _uiCamera = _obj.GetComponent<Camera>();
            }

            Vector3 _totalTicketScreenPos = Vector3.zero;
            if (_uiCamera != null)
                _totalTicketScreenPos = _uiCamera.WorldToScreenPoint(totalScore.totalTicket.transform.position);
            else
                _totalTicketScreenPos = ForegroundManager.Instance.GetScreenPosFromParticleCamera(totalScore.totalTicket.transform.position);
            // At most MAX_STEP icons fly; a total of 7 gives 3. A total of 0 or 1 falls to the
            // else branch and still sends one icon.
            long _amount = (long)Mathf.Min(_inGameTotalScores, MAX_STEP);
            Vector3[] _amountOfPos;
            if (_amount > 1)
            {
                _amountOfPos = new Vector3[_amount];
                for (int i = 0; i < _amount; i++)
                {
                    _amountOfPos[i] = _totalTicketScreenPos;
                }
            }
            else
            {
                _amountOfPos = new Vector3[] { _totalTicketScreenPos };
            }
            ForegroundManager.Instance.PlayFlyTicketToStripBar(_amountOfPos, delegate() 
                {
                    ForegroundManager.Instance.stripPanel.UpdateOnlineBar();
                });
            // StartCoroutine needs an active GameObject; when inactive, the chain stops here and
            // PlayStep is not reached.
            if (gameObject.activeSelf)
                StartCoroutine(WaitForTime(WAIT_TIME));
        }
        else if (gameObject.activeSelf)
            StartCoroutine(WaitForTime(WAIT_TIME));
    }

    public void UpdateLevelSlider()
    {
        levelSlider.UpdateLevelBar(true);
		ForegroundManager.Instance.stripPanel.UpdateTicketOnly(false);
		ForegroundManager.Instance.stripPanel.UpdateLevelBar();
        if (gameObject.activeSelf)
            StartCoroutine(WaitForTime(0.5f));
    }

    private IEnumerator WaitForTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The wait ends by hiding the particle and advancing the step, so every timed path leads
        // into PlayStep.
        scoreParticle.ToggleParticle(false);
        PlayStep();
    }

    public void PlayStep()
    {
        _step++;
        // Past MAX_STEP the step wraps to 0 without any animation.
        if (_step <= MAX_STEP)
        {
            string _boolName = "Open" + _step;
            myAnimator.SetInteger("Step", _step);
            // WaitForAnimation is passed as the callback tied to the "OpenN" name.
            TALNETRO.TimeManager.Instance.AnimatorDelayed(myAnimator, _boolName, WaitForAnimation, true);
        }
        else
            _step = 0;
    }


    public void PlayLastTotalScore()
    {
        // Setting the step to MAX_STEP directly means the next PlayStep call wraps it to 0.
        _step = MAX_STEP;
        totalScore.Init(_inGameLastScores);
        totalScore.HideBooster();
        autoUpdateText.UpdateAverageTicket(_inGameLastTotalScores, true);
        myAnimator.SetInteger("Step", _step);
    }

    void WaitForAnimation()
    {
        // Only the third step raises onScoreUpdate.
        if (_step == 3)
        {
            if (onScoreUpdate != null)
                onScoreUpdate();
        }
    }
}
