/*
 * Turns this object into a press-and-release colour button driven by the left mouse button and a
 * raycast from the main camera. Pressing on it marks it down and shows its first child as an
 * overlay, and releasing while still down sends colourIndex to gc.PressColourButton. In tutorial
 * mode, only the button whose index gc.GetButtonIndex returns for the current tutorialStep can be
 * pressed, and releasing it also reports the step finished. The gridControl, gameControl and
 * camera it uses all come from the "Main Camera" object.
 */
using UnityEngine;

namespace ChronoCombine
{
    public class colourButton : MonoBehaviour
    {
        /// <summary>
        /// Compared with the tutorial's expected button and with the Z/X/C/V keys (0 to 3), and
        /// passed to PressColourButton on release.
        /// </summary>
        public int colourIndex;

        Camera cam;
        gridControl gc;
        gameControl gameC;
        /// <summary>
        /// True from a press that lands on this object until release or until the pointer moves off
        /// it.
        /// </summary>
        bool isDown;
        GameObject overText;

        void Start()
        {
            GameObject GO = GameObject.Find("Main Camera");
            cam = GO.GetComponent<Camera>();
            gc = GO.GetComponent<gridControl>();
            gameC = GO.GetComponent<gameControl>();
            // The first child is the overlay. It stays hidden until this button is pressed.
            overText = this.transform.GetChild(0).gameObject;
            overText.SetActive(false);
        }

        /// <summary>
        /// Only one key per frame counts, tested in the order Z, X, C, V. For example, if Z and C
        /// are both pressed this frame, only Z is checked, so a button with colourIndex 2 returns
        /// false.
        /// </summary>
        bool IsRightColor()
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                if (colourIndex == 0)
                {
                    return true;
                }
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                if (colourIndex == 1)
                {
                    return true;
                }
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                if (colourIndex == 2)
                {
                    return true;
                }
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                if (colourIndex == 3)
                {
                    return true;
                }
            }
            return false;
        }

        void Update()
        {
            if (gameC.paused)
            {
                return;
            }
            // The challenge screen blocks input only outside the tutorial. During the tutorial it
            // is ignored.
            if (!TALNETRO.SceneManager.Instance.CheckTutorial())
            {
                if (TALNETRO.SceneManager.Instance.isShowChallenge)
                {
                    return;
                }
            }
            if (Input.GetMouseButton(0))
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // This uses 3D physics, so the button needs a 3D collider, and only the nearest
                // hit along the ray counts.
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.gameObject == this.gameObject)
                    {
                        if (TALNETRO.SceneManager.Instance.CheckTutorial())
                        {
                            if (TALNETRO.SceneManager.Instance.IsTutorialReady())
                            {
                                // During the tutorial a press registers only on the button the
                                // current step expects, and only once the tutorial reports ready.
                                if (gc.GetButtonIndex(TALNETRO.SceneManager.Instance.tutorialStep) == colourIndex)
                                {
                                    isDown = true;
                                    if (!overText.activeSelf)
                                    {
                                        overText.SetActive(true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            isDown = true;
                            if (!overText.activeSelf)
                            {
                                overText.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        // Dragging onto another collider cancels the press without firing it, so a
                        // later release does nothing.
                        if (isDown)
                        {
                            isDown = false;
                            if (overText.activeSelf)
                            {
                                overText.SetActive(false);
                            }
                        }
                    }
                }
                else
                {
                    // Pointing at empty space while held also cancels the press.
                    if (isDown)
                    {
                        isDown = false;
                        if (overText.activeSelf)
                        {
                            overText.SetActive(false);
                        }
                    }
                }
            }
            else if (isDown)
            {
                // Release path: the step is reported finished before the press is passed to gc.
                if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady())
                {
                    if (gc.GetButtonIndex(TALNETRO.SceneManager.Instance.tutorialStep) == colourIndex)
                    {
                        TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                    }
                }
                gc.PressColourButton(colourIndex);
                // Clearing isDown makes each press fire only once.
                isDown = false;
                if (overText.activeSelf)
                {
                    overText.SetActive(false);
                }
            }
        }
    }
}
