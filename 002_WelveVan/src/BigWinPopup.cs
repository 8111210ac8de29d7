/*
 * Shows a big-win popup through the Animator's Open flag and accepts a left click only after the
 * TimeManager callback for the Open state fires. The click then closes the popup and, after the
 * Closed callback, runs the caller's callback and hides the object.
 */
using UnityEngine;
using TALNETRO;

// ReSharper disable PossibleNullReferenceException
[RequireComponent(typeof(Animator))]
public class BigWinPopup : MonoBehaviour
{
    private const string kAnimationParam = "Open";

    private Animator _animator;
    /// <summary>
    /// Set true only by the open callback and cleared on the first click, so one click closes the
    /// popup once.
    /// </summary>
    private bool _canClick;
    private System.Action _callback;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _canClick = false;
    }

    private void Start()
    {
        // Hidden after Awake has cached the Animator; Open reactivates it.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (_canClick && Input.GetMouseButtonDown(0))
        {
            _canClick = false;

            _animator.SetBool(kAnimationParam, false);
            TimeManager.Instance.AnimatorDelayed(_animator, "Closed", () =>
            {
                _callback?.Invoke();
                gameObject.SetActive(false);
            }, true);
        }
    }

    public void Open(System.Action callback = null)
    {
        // Replaces any earlier callback.
        _callback = callback;

        gameObject.SetActive(true);
        _animator.SetBool(kAnimationParam, true);

        TimeManager.Instance.AnimatorDelayed(_animator, kAnimationParam, () => { _canClick = true; }, true);
    }
}
