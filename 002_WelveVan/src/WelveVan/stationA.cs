/*
 * Station that runs panels along its child tracks. It shares the PanelPool children with
 * newGameControl and puts a tile on a random track when asked. Each frame it moves every live tile
 * until AdvanceAmount returns false, then hides that tile. It has no hiding step, so HideAll does
 * nothing and isHidden is always true, and a section can end as soon as the tiles are gone. In the
 * tutorial it uses only panel 0 and track 1, and it pauses the game once the tile reaches y 12 or
 * lower.
 */
using UnityEngine;

namespace WelveVan
{
    public class stationA : MonoBehaviour, station
    {
        GameObject[] panels;
        track[] tracks;
        newGameControl gameControl;

        void Awake()
        {
            // Same child order as newGameControl, so panel indexes match.
            Transform p = GameObject.Find("PanelPool").transform;
            panels = new GameObject[p.childCount];
            for(int i = 0; i < p.childCount; i++)
            {
                panels[i] = p.GetChild(i).gameObject;
            }
            tracks = GetComponentsInChildren<track>();
        }

        void Start()
        {
            gameControl = GameObject.Find("Main Camera").GetComponent<newGameControl>();
        }

        public void PrepareStation()
        {
            gameObject.SetActive(true);
            for(int i = 0; i < panels.Length; i++)
            {
                // Resets each tile's local pose before the station is used.
                panels[i].transform.GetChild(0).localPosition = new Vector3(0.0f, 1.0f, 0.0f);
                panels[i].transform.GetChild(0).localRotation = Quaternion.Euler(new Vector3(270.0f, 270.0f, 0.0f));
            }
        }

        public void UnloadStation()
        {
            for(int i = 0; i < panels.Length; ++i)
            {
                // Releases each panel's track mover when the station is left.
                panels[i].GetComponent<trackMover>().Disengage();
            }
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public int StartPanel()
        {
            int index = -1;

            int panelCount = panels.Length;
            if (TALNETRO.SceneManager.Instance.CheckTutorial())
            {
                panelCount = 1;
            }
            // There is no break, so the highest free index wins. Example: with panels 0 and 2
            // free, panel 2 starts. In the tutorial only panel 0 is checked.
            for (int i = 0; i < panelCount; ++i)
            {
                if (!panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    index = i;
                }
            }

            if (index >= 0)
            {
                panels[index].transform.GetChild(0).gameObject.SetActive(true);
                int randTrack = Random.Range(0, tracks.Length);

                if (TALNETRO.SceneManager.Instance.CheckTutorial())
                {
                    // The tutorial always uses track 1, so the station needs at least two tracks.
                    randTrack = 1;
                }
                panels[index].GetComponent<trackMover>().SetupTrack(tracks[randTrack], trackMover.ROTATION_MODE.LOOK_AT_NEXT);
            }

            return index;
        }

        public void HideAll()
        {
            //  do nothing
        }

        public bool isHidden()
        {
            return true;
        }

        public void UpdateStation()
        {
            for (int i = 0; i < panels.Length; ++i)
            {
                if (panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    // Speed is 5 per second of game time times speedFactor, which makes it 15
                    // while a section is ending.
                    if (panels[i].GetComponent<trackMover>().AdvanceAmount(Time.deltaTime*5.0f*newGameControl.speedFactor))
                    {
                        if (TALNETRO.SceneManager.Instance.CheckTutorial() && (gameControl.paused == false))
                        {
                            // Tutorial: the game pauses and throwing is set for the current step.
                            // Tutorial step 1 leaves throwing off until the click that resumes
                            // play in newGameControl.
                            if (panels[i].transform.position.y <= 12.0f)
                            {
                                gameControl.paused = true;
                                if (TALNETRO.SceneManager.Instance.tutorialStep == 1)
                                    gameControl.SetThrowable(false);
                                else
                                    gameControl.SetThrowable(true);
                                TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
                                // Stops updating the other panels this frame. newGameControl skips
                                // UpdateStation until play resumes.
                                break;
                            }
                        }
                        
                        // A tile still on its track stays active.
                        continue;
                    }
                    panels[i].transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
    }
}
