/*
 * Shows cards on two lintels that loop along one shared track, half its length apart. StartPanel
 * takes a hidden card from PanelPool, reserves a free spot in positionInUse and parents the card
 * to that spot's lintel at height zero. UpdateStation then slides the card out to the spot's local
 * height, holds it ten seconds, slides it back and frees the spot. The lintels advance every call
 * until HideAll is requested and one comes back near lintel 0's starting position, which sets the
 * flag isHidden returns. PrepareStation sets up the track and clears spot assignments, and
 * UnloadStation returns cards to PanelPool.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace WelveVan
{
    public class stationC : MonoBehaviour, station
    {
        /// <summary>
        /// None is idle, Out moves to the spot, Idle counts down, In returns to height zero.
        /// </summary>
        enum panelMoveStage { None, Out, Idle, In};
        Transform pHold;
        GameObject[] panels;
        /// <summary>
        /// Spot each card occupies, or -1; it indexes panelPositions and positionInUse.
        /// </summary>
        int[] panelToPositions;

        panelMoveStage[] panelStages;
        /// <summary>
        /// Seconds, scaled by the speed factor, that a card stays at its spot before returning.
        /// </summary>
        float[] idleCDs;


        Transform[] panelPositions;
        bool[] positionInUse;

        GameObject[] lintelThings = new GameObject[2];

        track lintelTrack;
        /// <summary>
        /// Which lintel, 0 or 1, owns each spot; indexed like panelPositions.
        /// </summary>
        int[] lintelIndex;
        /// <summary>
        /// Lintel 0's local position right after PrepareStation; a lintel must come back near it
        /// for hiding to finish.
        /// </summary>
        Vector3 endPos;
        bool hiding;
        bool hideComplete;

        private void Awake()
        {
            pHold = GameObject.Find("PanelPool").transform;
            panels = new GameObject[pHold.childCount];
            panelToPositions = new int[pHold.childCount];

            panelStages = new panelMoveStage[pHold.childCount];
            idleCDs = new float[pHold.childCount];
            for (int i = 0; i < pHold.childCount; i++)
            {
                panelStages[i] = panelMoveStage.None;
                panels[i] = pHold.GetChild(i).gameObject;
                idleCDs[i] = 0;
            }

            lintelThings[0] = transform.Find("Station_C_Lintel1").gameObject;
            lintelThings[1] = transform.Find("Station_C_Lintel2").gameObject;

            lintelTrack = transform.Find("Lintel Path").GetComponent<track>();

            // Every lintel child except its last becomes a spot, lintel 0's first: with 4 and 5
            // children, spots 0 to 2 sit on lintel 0 and spots 3 to 6 on lintel 1.
            panelPositions = new Transform[lintelThings[0].transform.childCount + lintelThings[1].transform.childCount - 2];
            lintelIndex = new int[panelPositions.Length];

            for (int i=0; i < lintelThings[0].transform.childCount-1; i++)
            {
                panelPositions[i] = lintelThings[0].transform.GetChild(i);
                lintelIndex[i] = 0;
            }
            for (int i = 0; i < lintelThings[1].transform.childCount - 1; i++)
            {
                panelPositions[i + lintelThings[0].transform.childCount - 1] = lintelThings[1].transform.GetChild(i);
                lintelIndex[i + lintelThings[0].transform.childCount - 1] = 1;
            }

            
            positionInUse = new bool[panelPositions.Length];
            for (int i = 0; i < panelPositions.Length; i++)
            {
                positionInUse[i] = false;
            }   
        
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
                // Releases any spot a card still holds before marking the card unassigned.
                if (panelToPositions[i] >= 0)
                {
                    positionInUse[panelToPositions[i]] = false;
                }
                panelToPositions[i] = -1;
            }
            lintelThings[0].GetComponent<trackMover>().looping = true;
            lintelThings[1].GetComponent<trackMover>().looping = true;
            lintelThings[0].GetComponent<trackMover>().SetupTrack(lintelTrack, trackMover.ROTATION_MODE.NONE);
            lintelThings[1].GetComponent<trackMover>().SetupTrack(lintelTrack, trackMover.ROTATION_MODE.NONE);
            // Both lintels loop on the same track, the second advanced by half its total distance;
            // equal advances afterwards keep that spacing.
            lintelThings[1].GetComponent<trackMover>().AdvanceAmount(lintelTrack.GetTotalDistance()/2f);

            // Read after setup and before any advance, so it is where lintel 0 starts.
            endPos = lintelThings[0].transform.localPosition;
            // Clears hiding so the lintels run again and isHidden reads false until the next hide.
            hiding = false;
            hideComplete = false;
        }


        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public void UnloadStation()
        {
            for (int i = 0; i < panels.Length; i++)
            {
                // StartPanel reparents cards under the lintels, so they are put back under
                // PanelPool here.
                panels[i].transform.parent = pHold;
            }
        }

        public int StartPanel()
        {
            int panelIndex = -1;
            // There is no break, so the last card with a hidden task card is chosen.
            for(int i=0; i<panels.Length; i++)
            {
                if (!panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    panelIndex = i;
                }
            }
            if(panelIndex >= 0)
            {
                // The probe begins one past the random roll and checks each spot once, the roll
                // itself last: with 5 spots and a roll of 2 it tries 3, 4, 0, 1, 2. If all are
                // taken it ends back on the roll, which is in use, and -1 is returned.
                int position = Random.Range(0, panelPositions.Length);
                for(int i=0; i<panelPositions.Length; i++)
                {
                    position = (position + 1) % panelPositions.Length;
                    if (!positionInUse[position])
                    {
                        break;
                    }
                }
                if (!positionInUse[position])
                {
                    positionInUse[position] = true;
                    panelToPositions[panelIndex] = position;
                    panelStages[panelIndex] = panelMoveStage.Out;
                    panels[panelIndex].transform.GetChild(0).gameObject.SetActive(true);
                    panels[panelIndex].transform.parent = lintelThings[lintelIndex[position]].transform;
                    // The card starts at the spot's x and z on the lintel with y 0; the Out stage
                    // then raises or lowers it to the spot's y.
                    panels[panelIndex].transform.localPosition = new Vector3(panelPositions[position].localPosition.x, 0, panelPositions[position].localPosition.z);
                }
                else
                {
                    return -1;
                }
                
            }
            return panelIndex;
        }

        public void HideAll()
        {
            hiding = true;
        }

        public bool isHidden()
        {
            return hideComplete;
        }




        public void UpdateStation()
        {
            // True means the lintels keep moving; it turns false only while hiding is requested
            // and a lintel is near endPos.
            bool stopTrack = true;
            if (hiding)
            {
                // Near means within 10 times this call's delta time, for example 0.1 at a delta of
                // 0.01; either lintel counts.
                if(Vector3.Distance(lintelThings[0].transform.localPosition, endPos) < (Time.deltaTime * 10f) || Vector3.Distance(lintelThings[1].transform.localPosition, endPos) < (Time.deltaTime * 10f))
                {
                    stopTrack = false;
                    hideComplete = true;
                }
            }
            if (stopTrack)
            {
                // Lintels move 2 per second along the track, not scaled by the speed factor.
                lintelThings[0].GetComponent<trackMover>().AdvanceAmount(Time.deltaTime * 2f);
                lintelThings[1].GetComponent<trackMover>().AdvanceAmount(Time.deltaTime * 2f);
            }


            for (int i = 0; i < panels.Length; i++)
            {
                if (panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    if (panelStages[i] == panelMoveStage.Out)
                    {
                        // Out: the sign of the spot's local y sets the direction. The card moves 5
                        // per second along its own up axis until one more step would pass the
                        // spot, then snaps onto it and idles for 10 seconds. A spot at y 0 is
                        // reached at once.
                        if (panelPositions[panelToPositions[i]].localPosition.y > 0)
                        {
                            if(panels[i].transform.localPosition.y + Time.deltaTime * 5 * newGameControl.speedFactor < panelPositions[panelToPositions[i]].localPosition.y)
                            {
                                panels[i].transform.Translate(Vector3.up * Time.deltaTime * 5f * newGameControl.speedFactor);
                            }
                            else
                            {
                                panels[i].transform.localPosition = panelPositions[panelToPositions[i]].localPosition;
                                panelStages[i] = panelMoveStage.Idle;
                                idleCDs[i] = 10;
                            }
                        }
                        else if (panelPositions[panelToPositions[i]].localPosition.y < 0)
                        {
                            if (panels[i].transform.localPosition.y - Time.deltaTime * 5 * newGameControl.speedFactor > panelPositions[panelToPositions[i]].localPosition.y)
                            {
                                panels[i].transform.Translate(Vector3.up * Time.deltaTime * -5 * newGameControl.speedFactor);
                            }
                            else
                            {
                                panels[i].transform.localPosition = panelPositions[panelToPositions[i]].localPosition;
                                panelStages[i] = panelMoveStage.Idle;
                                idleCDs[i] = 10;
                            }
                        }
                        else
                        {
                            panels[i].transform.localPosition = panelPositions[panelToPositions[i]].localPosition;
                            panelStages[i] = panelMoveStage.Idle;
                            idleCDs[i] = 10;
                        }
                    }
                    else if (panelStages[i] == panelMoveStage.Idle)
                    {
                        // Counts down in seconds scaled by the speed factor.
                        idleCDs[i] = idleCDs[i] - Time.deltaTime * newGameControl.speedFactor;
                        if (idleCDs[i] < 0)
                        {
                            panelStages[i] = panelMoveStage.In;
                        }
                    }
                    else if (panelStages[i] == panelMoveStage.In)
                    {
                        // In: moves back toward local y 0 from either side, then places the card
                        // at the spot's x and z, hides it and frees the spot.
                        if (panelPositions[panelToPositions[i]].localPosition.y > 0)
                        {
                            if (panels[i].transform.localPosition.y - Time.deltaTime * 5 * newGameControl.speedFactor > 0)
                            {
                                panels[i].transform.Translate(Vector3.up * Time.deltaTime * -5f * newGameControl.speedFactor);
                            }
                            else
                            {
                                panels[i].transform.localPosition = new Vector3(panelPositions[panelToPositions[i]].localPosition.x, 0, panelPositions[panelToPositions[i]].localPosition.z);
                                panelStages[i] = panelMoveStage.None;
                                panels[i].transform.GetChild(0).gameObject.SetActive(false);
                                positionInUse[panelToPositions[i]] = false;
                                panelToPositions[i] = -1;
                            }
                        }
                        else if (panelPositions[panelToPositions[i]].localPosition.y < 0)
                        {
                            if (panels[i].transform.localPosition.y + Time.deltaTime * 5 * newGameControl.speedFactor < 0)
                            {
                                panels[i].transform.Translate(Vector3.up * Time.deltaTime * 5 * newGameControl.speedFactor);
                            }
                            else
                            {
                                panels[i].transform.localPosition = new Vector3(panelPositions[panelToPositions[i]].localPosition.x, 0, panelPositions[panelToPositions[i]].localPosition.z);
                                panelStages[i] = panelMoveStage.None;
                                panels[i].transform.GetChild(0).gameObject.SetActive(false);
                                positionInUse[panelToPositions[i]] = false;
                                panelToPositions[i] = -1;
                            }
                        }
                        else
                        {
                            panels[i].transform.localPosition = new Vector3(panelPositions[panelToPositions[i]].localPosition.x, 0, panelPositions[panelToPositions[i]].localPosition.z);
                            panelStages[i] = panelMoveStage.None;
                            panels[i].transform.GetChild(0).gameObject.SetActive(false);
                            positionInUse[panelToPositions[i]] = false;
                            panelToPositions[i] = -1;
                        }
                    }


                }
                else if(panelToPositions[i] >= 0 && positionInUse[panelToPositions[i]])
                {
                    positionInUse[panelToPositions[i]] = false;
                    panelToPositions[i] = -1;
                }
            }
        }
    }
}
