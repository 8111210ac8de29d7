/*
 * Plays one pickable ship in a bonus round. A click rolls a weighted ticket prize, gives the
 * BonusPanel the encrypted win, and shows the number enlarged. Update holds it, flies it to
 * WinTicketPos, fades it out and then calls back so the panel can reveal the seven prizes not won.
 * ShowNumber with isClick false makes a number bob above the ship for four seconds before the ship
 * graphic and particles return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

namespace Slot001
{
    [RequireComponent(typeof(Button))]
    public class BonusShip : MonoBehaviour
    {
        /// <summary>
        /// Lerp rate for the fly and fade steps, and the upper bound of the random bob speed.
        /// </summary>
        private const float kSpeed = 10f;

        private const float kTimeCount = 4f;

        // Ticket 50, 100, 150, 200, 250, 500, 1000, 2500
        private readonly int[] kTicketNumber = new int[] { 50, 100, 150, 200, 250, 500, 1000, 2500 };

        // 40%, 25%, 10%, 5%, 1%, 1%, 1%
        private readonly float[] kTicketPercent = new float[] { 40, 25, 10, 5, 1, 1, 1 };

        public Button button;

        public Image image;

        public Text text;

        public ParticleSystem[] particles;

        public Transform WinTicketPos;

        /// <summary>
        /// Stage flags for Update: ShowNumber starts either the fly or the bob stage, and the fly
        /// stage hands over to the fade.
        /// </summary>
        private bool _isRemoveColor;

        private bool _isStartMoveText;

        private bool _isCount;

        private bool _isMoveDown;

        /// <summary>
        /// Seconds elapsed in the current stage: the two-second hold before flying, or the
        /// four-second bob.
        /// </summary>
        private float _time;

        private int _index;

        /// <summary>
        /// Encrypted form of the last rolled prize, read through Amount; empty until a click.
        /// </summary>
        private string _amount = string.Empty;

        private float _randomSpeed = 10f;

        private Action _callback;

        private readonly Vector3 _scaleDown = new Vector3(0.35f, 0.35f, 0.35f);

        private readonly Vector3 _moveUp = new Vector3(0f, 3f, 0f);

        private BonusPanel _panel;

        /// <summary>
        /// The seven ticket values not won, built by GetRandomBonus and passed to the panel after
        /// the animation.
        /// </summary>
        private List<int> _tickets;

        private Color _baseColor;

        private Color _alphaColor;

        public string Amount
        {
            get
            {
                return _amount;
            }
        }

        public void AddListener()
        {
            this.button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));
        }

        public void RemoveAllListeners()
        {
            this.button.onClick.RemoveAllListeners();
        }

        private void OnClick()
        {
            if (_panel == null)
            {
                _panel = FindObjectOfType<BonusPanel>();
            }
            // Rolled first because it fills _tickets, which the callback later hands to the panel.
            int winAmount = GetRandomBonus();

            _panel.PickAShip.SetActive(false);
            _panel.SetCurrentWon(Encryption.Encrypt("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_SALT", winAmount));
            _panel.RemoveAllListeners();
            // The callback runs from Update only after the number has flown to WinTicketPos and
            // faded.
            ShowNumber(winAmount, true, () => 
            {
                _panel.ShowTheRestOfBonus(_index, _tickets);
            });
        }

        private int GetRandomBonus()
        {
            int index = 0;
            int result = kTicketNumber[0];
            // The integer overload returns whole rolls from 0 to 99, so each percent is one roll
            // out of 100.
            float rndPercent = UnityEngine.Random.Range(0, 100);
            // Walks from the rarest entry down, adding each percentage to a running total, and stops
            // at the first total the roll falls below. For example, a roll of 0 gives index 7 (2500),
            // 30 gives index 2 (150), and 90 matches nothing and keeps 50.
            float cumulative = 0f;
            for (int i = kTicketPercent.Length - 1; i >= 0; --i)
            {
                cumulative += kTicketPercent[i];
                if (rndPercent < cumulative)
                {
                    // kTicketPercent has one entry fewer than kTicketNumber, so percent i prices
                    // ticket i + 1, and the first ticket, 50, takes the unmatched rolls 83 to 99.
                    result = kTicketNumber[i + 1];
                    index = i + 1;
                    break;
                }
            }

            _tickets = new List<int>();
            // Every ticket except the won index goes in, so winning 150 leaves [50, 100, 200, 250,
            // 500, 1000, 2500].
            for (int i = 0; i < kTicketNumber.Length; ++i)
            {
                if (i != index)
                {
                    _tickets.Add(kTicketNumber[i]);
                }
            }
            _amount = Encryption.Encrypt("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_SALT", result);
            return result;
        }

        public void Init(int index)
        {
            _index = index;
        }

        public void ShowNumber(int num, bool isClick, Action callback = null)
        {
            _randomSpeed = UnityEngine.Random.Range(7.5f, kSpeed);
            _callback = callback;
            _isStartMoveText = false;
            _isRemoveColor = false;
            _isCount = false;
            if (this.text == null)
            {
                this.text = GetComponentInChildren<Text>();
            }
            this.text.text = num.AddCommas();
            // The number replaces the ship: the image is hidden and the particles are stopped and
            // cleared.
            this.image.gameObject.SetActive(false);
            for (int i = 0; i < this.particles.Length; ++i)
            {
                this.particles[i].Stop();
                this.particles[i].Clear();
            }
            this.text.color = _baseColor;
            this.text.gameObject.SetActive(true);
            // A clicked number starts at 1.5 scale for the fly stage; otherwise the timer restarts
            // and the bob stage runs for kTimeCount seconds.
            if (isClick)
            {
                this.text.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                _isStartMoveText = true;
            }
            else
            {
                this.text.transform.localScale = Vector3.one;
                _time = 0f;
                _isCount = true;
            }
        }

        public void HideNumber()
        {
            // Resets the text to unit scale at the origin so the next ShowNumber starts from a
            // clean pose.
            _isStartMoveText = false;
            _isCount = false;
            this.text.gameObject.SetActive(false);
            this.text.transform.localScale = Vector3.one;
            this.text.transform.localPosition = Vector3.zero;
            this.image.gameObject.SetActive(true);
            for (int i = 0; i < this.particles.Length; ++i)
            {
                this.particles[i].Play();
            }
        }

        private void Awake()
        {
            if (this.button == null)
            {
                this.button = GetComponent<Button>();
            }
            if (this.image == null)
            {
                this.image = GetComponentInChildren<Image>();
            }
            if (this.text == null)
            {
                this.text = GetComponentInChildren<Text>();
            }
            if (this.particles == null)
            {
                this.particles = GetComponentsInChildren<ParticleSystem>();
            }
            if (_panel == null)
            {
                _panel = FindObjectOfType<BonusPanel>();
            }
            // Captured before any fade, so _baseColor is the text's authored colour and
            // _alphaColor the same colour at zero alpha.
            _baseColor = this.text.color;
            _alphaColor = _baseColor;
            _alphaColor.a = 0f;
            this.text.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (_isStartMoveText)
            {
                _time += Time.deltaTime;
                // The enlarged number holds until _time reaches 2 seconds, then closes
                // smoothDeltaTime × 10 of the remaining gap each frame, about a sixth at 60 fps.
                if (_time >= 2f)
                {
                    this.text.transform.position = Vector3.Lerp(this.text.transform.position, WinTicketPos.position, Time.smoothDeltaTime * kSpeed);
                    this.text.transform.localScale = Vector3.Lerp(this.text.transform.localScale, _scaleDown, Time.smoothDeltaTime * kSpeed);
                    float dist = (this.text.transform.position - WinTicketPos.position).sqrMagnitude;
                    // A squared distance of at most 0.001, a gap of about 0.03 units, counts as
                    // arrived; the text snaps into place and the fade stage begins.
                    if(dist <= 1e-3)
                    {
                        this.text.transform.position = WinTicketPos.position;
                        this.text.transform.localScale = _scaleDown;
                        _isStartMoveText = false;
                        _isRemoveColor = true;
                    }
                }
            }

            if (_isRemoveColor)
            {
                this.text.color = Color.Lerp(this.text.color, _alphaColor, Time.smoothDeltaTime * kSpeed);
                // Alpha only approaches zero under Lerp, so the fade ends at 0.05, restores the
                // text for reuse, and invokes the callback once before clearing it.
                if(this.text.color.a <= 0.05f)
                {
                    _isRemoveColor = false;
                    this.text.gameObject.SetActive(false);
                    this.text.transform.localScale = Vector3.one;
                    this.text.color = _baseColor;
                    if (_callback != null)
                    {
                        _callback();
                    }
                    _callback = null;
                }
            }

            if (_isCount)
            {
                _time += Time.deltaTime;
                // Moves toward _moveUp, three units up in local space, then back to the origin,
                // flipping _isMoveDown at each end.
                if (!_isMoveDown)
                {
                    this.text.transform.localPosition = Vector3.Lerp(this.text.transform.localPosition, _moveUp, Time.smoothDeltaTime * _randomSpeed);
                    float dist = (this.text.transform.localPosition - _moveUp).sqrMagnitude;
                    if(dist <= 1e-3)
                    {
                        this.text.transform.localPosition = _moveUp;
                        _isMoveDown = true;
                    }
                }
                else
                {
                    this.text.transform.localPosition = Vector3.Lerp(this.text.transform.localPosition, Vector3.zero, Time.smoothDeltaTime * _randomSpeed);
                    float dist = (this.text.transform.localPosition - Vector3.zero).sqrMagnitude;
                    if (dist <= 1e-3)
                    {
                        this.text.transform.localPosition = Vector3.zero;
                        _isMoveDown = false;
                    }
                }

                // After four seconds of bobbing, the ship returns via HideNumber and the callback
                // fires once.
                if (_time >= kTimeCount)
                {
                    _time = 0f;
                    HideNumber();
                    if(_callback != null)
                    {
                        _callback();
                    }
                    _callback = null;
                }
            }
        }
    }
}
