/*
 * A Button subclass that switches its labels between an auto-spin prompt and a Stop label with a
 * remaining spin count. It reads these labels from a required ButtonParams on the same object.
 * Callers switch it with UpdateToStopButton(count) and step it down with DecreaseSpinCount. It
 * also shifts the label container down while pressed or disabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ButtonParams))]
public class AutoSpinButton : Button
{
    private ButtonParams _buttonParams;

    private int _spinCount;
    public int Spincount
    {
        get { return _spinCount; }
    }

    protected override void Awake()
    {
        // ButtonParams is fetched before UpdateToSpinButton reads it, so the button starts in the
        // spin look with a count of 0.
        _buttonParams = GetComponent<ButtonParams>();
        UpdateToSpinButton();
        _spinCount = 0;
        base.Awake();
    }

    /// <summary>
    /// Stepping down from 1 shows "0" and keeps the Stop look; only the next call, with the count
    /// already 0, switches back to spin.
    /// </summary>
    public void DecreaseSpinCount()
    {
        if(_spinCount > 0)
        {
            _spinCount--;
            _buttonParams.CountText.text = _spinCount.ToString();
        }
        else
        {
            _spinCount = 0;
            UpdateToSpinButton();
        }
    }

    public void UpdateToStopButton(int spinCount = 0)
    {
        if (transition == Transition.SpriteSwap)
        {
            // In both modes, SpriteSwap buttons show the highlighted sprite from their sprite
            // state.
            image.sprite = spriteState.highlightedSprite;
        }

        if (_buttonParams != null)
        {
            // The count is stored only when ButtonParams is present.
            _spinCount = spinCount;
            if (_buttonParams.SpinText != null)
            {
                _buttonParams.SpinText.text = "Stop";
                _buttonParams.SpinText.color = _buttonParams.StopColor;
            }

            if (_buttonParams.CountText != null)
            {
                _buttonParams.CountText.text = _spinCount.ToString();
            }
        }
    }

    public void UpdateToSpinButton()
    {
        if (transition == Transition.SpriteSwap)
        {
            image.sprite = spriteState.highlightedSprite;
        }

        if (_buttonParams != null)
        {
            if (_buttonParams.SpinText != null)
            {
                _buttonParams.SpinText.text = "Auto" + System.Environment.NewLine + "Spin";
                _buttonParams.SpinText.color = _buttonParams.SpinColor;
                // The count is reset only when SpinText exists.
                _spinCount = 0;
            }

            if (_buttonParams.CountText != null)
            {
                _buttonParams.CountText.text = _spinCount.ToString();
            }
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        // Pressed and disabled move the text to DownPosition, and every other state puts it back
        // at the container's origin.
        if (state == SelectionState.Disabled || state == SelectionState.Pressed)
        {
            _buttonParams.TextContainer.localPosition = _buttonParams.DownPosition;
        }
        else
        {
            _buttonParams.TextContainer.localPosition = Vector3.zero;
        }
    }
}
