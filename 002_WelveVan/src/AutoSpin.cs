/*
 * Shows a popup offering auto-spin counts of 10, 25, 50 or 100 and reports the chosen count
 * through a static event once the popup has finished animating closed. Awake fills any unassigned
 * references by child name, and Start wires each button to its fixed count. ClosePopup clears the
 * Animator's Open flag and hands off to a coroutine that waits for the Closed state before raising
 * the event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AutoSpin : MonoBehaviour
{
    private const string kAniStateOpen = "Open";
    private const string kAniStateClosed = "Closed";

    public Animator AutoSpinAnimator;

    public Button Button10;
    public Button Button25;
    public Button Button50;
    public Button Button100;

    public delegate void OnClickAutoSpin(int number);
    /// <summary>
    /// Static, so subscribers hear choices from every AutoSpin instance; it is raised only with a
    /// positive count, after the close wait ends.
    /// </summary>
    public static event OnClickAutoSpin OnClickAutoSpinEvent;

    private void OnDestroy()
    {
        // Clears every listener on each button, including the ones Start added.
        Button10.onClick.RemoveAllListeners();
        Button25.onClick.RemoveAllListeners();
        Button50.onClick.RemoveAllListeners();
        Button100.onClick.RemoveAllListeners();
    }

    private void Awake()
    {
        // Inspector-assigned references are kept; otherwise each is found by child name, and a
        // missing child makes GetComponent throw a NullReferenceException.
        if(AutoSpinAnimator == null)
        {
            AutoSpinAnimator = transform.Find("AutoPopup").GetComponent<Animator>();
        }

        if(Button10 == null)
        {
            Button10 = transform.Find("Button10").GetComponent<Button>();
        }

        if(Button25 == null)
        {
            Button25 = transform.Find("Button25").GetComponent<Button>();
        }

        if(Button50 == null)
        {
            Button50 = transform.Find("Button50").GetComponent<Button>();
        }

        if(Button100 == null)
        {
            Button100 = transform.Find("Button100").GetComponent<Button>();
        }
        
    }

    private void Start()
    {
        Button10.onClick.AddListener(ClickButton10);
        Button25.onClick.AddListener(ClickButton25);
        Button50.onClick.AddListener(ClickButton50);
        Button100.onClick.AddListener(ClickButton100);
    }

    public void OpenPopup()
    {
        AutoSpinAnimator.SetBool(kAniStateOpen, true);
    }

    /// <summary>
    /// A number of 0 closes without raising the event. Nothing happens if Open is already false, so
    /// repeated clicks while closing start only one coroutine.
    /// </summary>
    public void ClosePopup(int number = 0)
    {
        if (AutoSpinAnimator.GetBool(kAniStateOpen))
        {
            AutoSpinAnimator.SetBool(kAniStateOpen, false);

            StartCoroutine(WaitForClosed(number));
        }
    }

    private IEnumerator WaitForClosed(int number)
    {
        bool closedStateReached = false;
        bool wantToClose = true;

        // Polls once per frame on layer 0 and skips the state check during a transition. The loop
        // also ends if Open becomes true again before Closed is reached, and a positive number is
        // then still raised.
        while (!closedStateReached && wantToClose)
        {
            if (!AutoSpinAnimator.IsInTransition(0))
            {
                closedStateReached = AutoSpinAnimator.GetCurrentAnimatorStateInfo(0).IsName(kAniStateClosed);
            }

            wantToClose = !AutoSpinAnimator.GetBool(kAniStateOpen);

            yield return new WaitForEndOfFrame();
        }

        if (number > 0 && OnClickAutoSpinEvent != null)
        {
            OnClickAutoSpinEvent(number);
        }
    }

    /// <summary>
    /// Every button closes the popup first; for example, Button25 calls ClosePopup(25), and
    /// subscribers receive 25 only after the wait ends.
    /// </summary>
    private void ClickButton(int number)
    {
        ClosePopup(number);
    }

    private void ClickButton10()
    {
        ClickButton(10);
    }

    private void ClickButton25()
    {
        ClickButton(25);
    }

    private void ClickButton50()
    {
        ClickButton(50);
    }

    private void ClickButton100()
    {
        ClickButton(100);
    }
}
