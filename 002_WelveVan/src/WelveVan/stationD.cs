/*
 * Sends cards along tracks. StartPanel shows a hidden card from PanelPool and sets up its
 * trackMover on a random track found under this station. UpdateStation advances each shown card 5
 * units per second times the speed factor and hides it once AdvanceAmount returns false.
 * UnloadStation disengages every card's mover, and hiding completes at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace WelveVan
{
    public class stationD : MonoBehaviour, station
    {
        GameObject[] panels;
        track[] tracks;

        private void Awake()
        {
            Transform panelPool = GameObject.Find("PanelPool").transform;
            panels = new GameObject[panelPool.childCount];
            for (int i = 0; i < panelPool.childCount; i++)
            {
                panels[i] = panelPool.GetChild(i).gameObject;
            }

            // GetComponentsInChildren also includes a track on this object itself.
            tracks = transform.GetComponentsInChildren<track>();
        }

        public void PrepareStation()
        {
            gameObject.SetActive(true);
            for (int i = 0; i < panels.Length; i++)
            {
                //task card
                panels[i].transform.GetChild(0).localPosition = Vector3.zero;
                panels[i].transform.GetChild(0).localRotation = Quaternion.Euler(270, 0, 0);
                panels[i].transform.rotation = Quaternion.identity;
            }
        }


        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public void UnloadStation()
        {
            for(int i=0; i<panels.Length; i++)
            {
                panels[i].GetComponent<trackMover>().Disengage();
            }
        }

        public int StartPanel()
        {
            int panelIndex = -1;
            // There is no break, so the last card with a hidden task card is chosen.
            for (int i = 0; i < panels.Length; i++)
            {
                if (!panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    panelIndex = i;
                }
            }
            if (panelIndex >= 0)
            {
                panels[panelIndex].transform.GetChild(0).gameObject.SetActive(true);
                // Random.Range with ints excludes the upper bound, so every track index can be
                // picked.
                panels[panelIndex].GetComponent<trackMover>().SetupTrack(tracks[Random.Range(0, tracks.Length)], trackMover.ROTATION_MODE.NONE);

            }
            return panelIndex;
        }

        public void HideAll()
        {
            return;
        }

        public bool isHidden()
        {
            return true;
        }

        public void UpdateStation()
        {
            for (int i = 0; i < panels.Length; i++)
            {
                if (panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    bool stillGoing = panels[i].GetComponent<trackMover>().AdvanceAmount(Time.deltaTime * 5f * newGameControl.speedFactor);
                    if (!stillGoing)
                    {
                        panels[i].transform.GetChild(0).gameObject.SetActive(false);
                    }
                }

            }
        }
    }
}
