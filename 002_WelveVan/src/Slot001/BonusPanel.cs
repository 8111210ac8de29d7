/*
 * Runs the bonus-round panel in three stages. ShowBonus sets flags so Update eases the main
 * background toward white and full blur, and then OpenBonus shows the ship picker.
 * ShowTheRestOfBonus credits the chosen ship and reveals random numbers on the others, and a
 * coroutine waits for those reveals before raising OnCloseBonusEvent. HideBonus plays the closing
 * animation, and its completion callback restarts Update to fade the blur out, run the caller's
 * callbacks and deactivate the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Slot001
{
    [RequireComponent(typeof(Animator))]
    public class BonusPanel : MonoBehaviour
    {
        /// <summary>
        /// Serves both as the target blur strength and as the multiplier for the color step.
        /// </summary>
        private const float kShowBlur = 10.0f;
        private const float kHideBlur = 0.0f;

        [Range(0.0f, 100.0f)]
        public float Speed = 2.5f;

        public GameObject[] MaskBackgrounds;
        public ZoomBlurSprite MainBackground;
        public GameObject PickAShip;
        public delegate void OnCloseBonus();
        public event OnCloseBonus OnCloseBonusEvent;

        private SlotUIManager _slotUIManager;
        private BonusShip[] _bonusShips;
        private Animator _animator;
        private bool _isStartUpdate;
        private bool _isOpenColor;
        private bool _isOpenZoom;
        private bool _isCallMiddle;
        private System.Action _callback;
        private System.Action _callbackFirst;
        private int _count;
        /// <summary>
        /// Holds the encrypted win amount and stays empty until SetCurrentWon is called.
        /// </summary>
        private string _currentWon = string.Empty;

        public void SetCurrentWon (string wonEncrypt)
        {
            _currentWon = wonEncrypt;
        }

        public int CurrentWon
        {
            // Decrypts the stored string through TALNETRO.Encryption on every read; nothing is
            // cached.
            get { return TALNETRO.Encryption.DecryptInt ("APP_KEY_PLACEHOLDER", "VENDOR_KEY_PLACEHOLDER", _currentWon); }
        }

        public void RemoveAllListeners ()
        {
            PickAShip.SetActive (false);
            if (_bonusShips != null) {
                for (int i = 0; i < _bonusShips.Length; i++) {
                    _bonusShips [i].RemoveAllListeners ();
                }    
            }
        }

        public void ShowTheRestOfBonus (int currentShip, List<int> numbers)
        {
            if (_bonusShips != null) {
                // Counts the ships other than the chosen one; each reveal callback decrements it.
                // For example, four ships give a count of 3.
                _count = _bonusShips.Length - 1;
                for (int i = 0; i < _bonusShips.Length; i++) {
                    if (currentShip == i) {
                        // Only the chosen ship's own Amount is sent to SlotUIManager as a ticket.
                        _slotUIManager.AddBonusTicket (_bonusShips [i].Amount, null);
                    } else {
                        if (numbers.Count > 0) {
                            // Each drawn number is removed, so no two ships show the same value;
                            // the caller's list is changed.
                            int randomIndex = Random.Range (0, numbers.Count);
                            _bonusShips [i].ShowNumber (numbers [randomIndex], false, () => {
                                _count--;
                            });

                            numbers.RemoveAt (randomIndex);
                        }
                    }
                }

                StartCoroutine (WaitForShip (currentShip));
            }
        }

        IEnumerator WaitForShip (int index)
        {
            // Polls once per frame until every other ship has reported that its number is shown.
            while (_count > 0) {
                yield return new WaitForEndOfFrame ();
            }

            PickAShip.SetActive (false);
            if (_bonusShips [index] != null) {
                _bonusShips [index].HideNumber ();
            }

            if (OnCloseBonusEvent != null) {
                OnCloseBonusEvent ();
            }
        }

        void Awake ()
        {
            _animator = GetComponent<Animator> ();
            _bonusShips = GetComponentsInChildren<BonusShip> ();
            _slotUIManager = FindObjectOfType<SlotUIManager> ();
            
            if (_bonusShips != null) {
                for (int i = 0; i < _bonusShips.Length; i++) {
                    // Gives each ship its child-order index, which is the index that currentShip
                    // refers to.
                    _bonusShips [i].Init (i);
                }    
            }
        }

        void Start ()
        {
            _isOpenColor = false;
            _isOpenZoom = false;
            _isStartUpdate = false;
            _isCallMiddle = false;
        }

        void Update ()
        {
            // Transitions run only while this flag is set; ShowBonus and the CloseBonus callback
            // set it, and the snapping branches clear it.
            if (_isStartUpdate) {
                if (_isOpenColor) {
                    MainBackground.UpdateColor (Color.white, Time.smoothDeltaTime * Speed * kShowBlur);
                } else {
                    MainBackground.UpdateColor (Color.gray, Time.smoothDeltaTime * Speed * kShowBlur);
                }

                if (_isOpenZoom) {
                    // Lerp only approaches the target, so the value snaps to 10 once it is within
                    // 1. For example, a strength of 9.2 gives a diff of 0.8, and OpenBonus
                    // follows.
                    MainBackground.BlurStrength = Mathf.Lerp (MainBackground.BlurStrength, kShowBlur, Time.smoothDeltaTime * Speed);
                    float diff = kShowBlur - MainBackground.BlurStrength;
                    if (diff <= 1.0f) {
                        MainBackground.BlurStrength = kShowBlur;
                        MainBackground.UpdateZoom ();
                        _isStartUpdate = false;
                        OpenBonus ();
                    } else {
                        MainBackground.UpdateZoom ();
                    }
                } else {
                    MainBackground.BlurStrength = Mathf.Lerp (MainBackground.BlurStrength, kHideBlur, Time.smoothDeltaTime * Speed);
                    // Both this test and the one below read the same strength, so callbackFirst
                    // runs once per hide, in the same frame as callback and before it.
                    if (!_isCallMiddle && MainBackground.BlurStrength <= 1f) {
                        _isCallMiddle = true;
                        if (_callbackFirst != null) {
                            _callbackFirst ();
                        }
                    }
                    
                    float diff = MainBackground.BlurStrength;
                    if (diff <= 1.0f) {
                        MainBackground.BlurStrength = kHideBlur;
                        MainBackground.UpdateZoom ();
                        _isStartUpdate = false;
                        if (_callback != null) {
                            _callback ();
                        }
                        // Deactivating the object also stops Update until ShowBonus enables it
                        // again.
                        gameObject.SetActive (false);
                    } else {
                        MainBackground.UpdateZoom ();
                    }
                }
            }
        }

        public void ShowBonus ()
        {
            gameObject.SetActive (true);
            if (_bonusShips != null) {
                for (int i = 0; i < _bonusShips.Length; i++) {
                    _bonusShips [i].AddListener ();
                }    
            }

            for (int i = 0; i <  MaskBackgrounds.Length; i++) {
                MaskBackgrounds [i].SetActive (false);
            }

            // Opening always starts from gray with no blur.
            MainBackground.SetColor (Color.gray);
            MainBackground.BlurStrength = 0;

            _isOpenColor = true;
            _isOpenZoom = true;
            _isStartUpdate = true;
        }

        public void HideBonus (System.Action callbackFirst = null, System.Action callback = null)
        {
            // Resets the middle flag so callbackFirst can fire again for this hide.
            _isCallMiddle = false;
            _callbackFirst = callbackFirst;
            _callback = callback;
            
            MainBackground.SetColor (Color.white);
            // Starts the fade-out at full blur; Update stays idle until CloseBonus's delayed
            // action sets _isStartUpdate.
            MainBackground.BlurStrength = kShowBlur;
            CloseBonus ();
        }

        void OpenBonus ()
        {
            PickAShip.SetActive (true);
            _animator.Play ("Open");
        }

        void CloseBonus ()
        {
            PickAShip.SetActive (false);
            _animator.Play ("Closing");
            // The action passed to TALNETRO.TimeManager for the Closed state restores the masks
            // and starts the fade-out pass in Update.
            TALNETRO.TimeManager.Instance.AnimatorDelayed (_animator, "Closed", () => {
                for (int i = 0; i <  MaskBackgrounds.Length; i++) {
                    MaskBackgrounds [i].SetActive (true);
                }

                _isOpenColor = false;
                _isOpenZoom = false;
                _isStartUpdate = true;
            }, true);
        }
    }
}
