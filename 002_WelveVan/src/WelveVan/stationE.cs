/*
 * Shows cards on two pillars that sway side to side in opposite directions. StartPanel takes a
 * hidden card from PanelPool, reserves a free spot in positionInUse and parents the card to that
 * spot's pillar at local x 0. UpdateStation then slides the card along the pillar's local x to the
 * spot, holds it ten seconds, slides it back and frees the spot. The pillars keep swaying until
 * HideAll is requested and one pillar's local x exceeds 10, which sets the flag isHidden returns.
 * UnloadStation returns cards to PanelPool.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace WelveVan
{
    public class stationE : MonoBehaviour, station
    {
        /// <summary>
        /// None is idle, Out moves to the spot, Idle counts down, In returns to local x 0.
        /// </summary>
        enum panelMoveStage { None, Out, Idle, In};
        Transform pHold;
        GameObject[] panels;
        /// <summary>
        /// Spot each card occupies, or -1 once released.
        /// </summary>
        int[] panelToPositions;

        panelMoveStage[] panelStages;
        float[] idleCDs;


        Transform[] panelPositions;
        bool[] positionInUse;

        GameObject[] pillars = new GameObject[2];
        /// <summary>
        /// Pillar, 0 or 1, owning each spot; indexed like panelPositions.
        /// </summary>
        int[] pillarIndex;
        /// <summary>
        /// Local rotation given to a card when it is parented to a pillar: 90 degrees about x.
        /// </summary>
        Quaternion defRot = Quaternion.Euler(90, 0, 0);
        /// <summary>
        /// True while pillar 0 moves toward +x and pillar 1 toward -x; it flips when the pillar
        /// moving right passes world x 10.
        /// </summary>
        bool pillarSwitch = true;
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

            pillars[0] = transform.Find("Station_E_Pillar_Front").gameObject;
            pillars[1] = transform.Find("Station_E_Pillar_Rear").gameObject;

            // Every pillar child except its last is a spot, the front pillar's first: with 3
            // children each, spots 0 and 1 are on the front pillar and 2 and 3 on the rear.
            panelPositions = new Transform[pillars[0].transform.childCount + pillars[1].transform.childCount - 2];
            pillarIndex = new int[panelPositions.Length];

            for (int i = 0; i < pillars[0].transform.childCount - 1; i++)
            {
                panelPositions[i] = pillars[0].transform.GetChild(i);
                pillarIndex[i] = 0;
            }
            for (int i = 0; i < pillars[1].transform.childCount - 1; i++)
            {
                panelPositions[i + pillars[0].transform.childCount - 1] = pillars[1].transform.GetChild(i);
                pillarIndex[i+ pillars[0].transform.childCount - 1] = 1;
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
                // Frees any spot still held before unassigning it. Card rotation is not reset here
                // because StartPanel sets the local rotation on each use.
                if (panelToPositions[i] >= 0) positionInUse[panelToPositions[i]] = false;
                panelToPositions[i] = -1;
            }
            // Clears hiding so the pillars sway again and isHidden reads false until the next
            // hide.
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
                // StartPanel reparents cards to pillars; this puts them back under PanelPool.
                panels[i].transform.parent = pHold;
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
                // The probe starts one past the roll and checks every spot once, the roll last; if
                // all are in use it stops on the roll and -1 is returned.
                int position = Random.Range(0, panelPositions.Length);
                for (int i = 0; i < panelPositions.Length; i++)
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
                    panels[panelIndex].transform.parent = pillars[pillarIndex[position]].transform;
                    panels[panelIndex].transform.localRotation = defRot;
                    // The card starts on the pillar's centre line, x 0, at the spot's y and z; Out
                    // then slides it out to the spot's x.
                    panels[panelIndex].transform.localPosition = new Vector3(0, panelPositions[position].localPosition.y, panelPositions[position].localPosition.z);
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
            // True keeps the pillars moving; it becomes false once hiding is requested and either
            // pillar's local x is past 10.
            bool stopTrack = true;
            if (hiding)
            {
                if(pillars[0].transform.localPosition.x > 10 || pillars[1].transform.localPosition.x > 10)
                {
                    stopTrack = false;
                    hideComplete = true;
                }
            }
            if (stopTrack)
            {
                // Sway: the pillars move 3 units per second in opposite world x directions and
                // turn 10 degrees per second about their own z, neither scaled by the speed
                // factor. Pillar 0 moving right flips the phase once its x passes 10; pillar 1
                // then moves right until its x passes 10 and flips it back.
                if (pillarSwitch)
                {
                    pillars[0].transform.Translate(Vector3.right * Time.deltaTime * 3f, Space.World);
                    pillars[1].transform.Translate(Vector3.right * Time.deltaTime * -3f, Space.World);
                    if (pillars[0].transform.position.x > 10)
                    {
                        pillarSwitch = false;
                    }
                    pillars[0].transform.Rotate(Vector3.forward * Time.deltaTime * -10);
                    pillars[1].transform.Rotate(Vector3.forward * Time.deltaTime * 10);
                }
                else
                {
                    pillars[0].transform.Translate(Vector3.right * Time.deltaTime * -3f, Space.World);
                    pillars[1].transform.Translate(Vector3.right * Time.deltaTime * 3f, Space.World);
                    if (pillars[1].transform.position.x > 10)
                    {
                        pillarSwitch = true;
                    }
                    pillars[0].transform.Rotate(Vector3.forward * Time.deltaTime * 10);
                    pillars[1].transform.Rotate(Vector3.forward * Time.deltaTime * -10);
                }
            }


            for (int i = 0; i < panels.Length; i++)
            {
                if (panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    // Out: writes local x directly toward the spot's x at 5 per second from either
                    // side, snapping onto the spot when one more step would pass it, then idles
                    // for 10 seconds; a spot at x 0 is reached at once.
                    if (panelStages[i] == panelMoveStage.Out)
                    {
                        if (panelPositions[panelToPositions[i]].localPosition.x > 0)
                        {
                            // At speed factor 1 and a delta of 0.02 the step is 0.1, so a card at
                            // 1.95 heading for 2 snaps to 2.
                            if (panels[i].transform.localPosition.x + Time.deltaTime * 5 * newGameControl.speedFactor < panelPositions[panelToPositions[i]].localPosition.x)
                            {
                                panels[i].transform.localPosition = new Vector3(panels[i].transform.localPosition.x + Time.deltaTime * 5 * newGameControl.speedFactor, panels[i].transform.localPosition.y, panels[i].transform.localPosition.z);
                            }
                            else
                            {
                                panels[i].transform.localPosition = panelPositions[panelToPositions[i]].localPosition;
                                panelStages[i] = panelMoveStage.Idle;
                                idleCDs[i] = 10;
                            }
                        }
                        else if (panelPositions[panelToPositions[i]].localPosition.x < 0)
                        {
                            if (panels[i].transform.localPosition.x - Time.deltaTime * 5 * newGameControl.speedFactor > panelPositions[panelToPositions[i]].localPosition.x)
                            {
                                panels[i].transform.localPosition = new Vector3(panels[i].transform.localPosition.x - Time.deltaTime * 5 * newGameControl.speedFactor, panels[i].transform.localPosition.y, panels[i].transform.localPosition.z);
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
                    else
                    if (panelStages[i] == panelMoveStage.Idle)
                    {
                        // Counts down in seconds scaled by the speed factor.
                        idleCDs[i] = idleCDs[i] - Time.deltaTime * newGameControl.speedFactor;
                        if (idleCDs[i] < 0)
                        {
                            panelStages[i] = panelMoveStage.In;
                        }
                    }
                    else
                    if (panelStages[i] == panelMoveStage.In)
                    {
                        // In: slides local x back toward 0, then leaves the card at x 0 with the
                        // spot's y and z, hides it and frees the spot.
                        if (panelPositions[panelToPositions[i]].localPosition.x > 0)
                        {
                            if (panels[i].transform.localPosition.x - Time.deltaTime * 5 * newGameControl.speedFactor > 0)
                            {
                                panels[i].transform.localPosition = new Vector3(panels[i].transform.localPosition.x - Time.deltaTime * 5 * newGameControl.speedFactor, panels[i].transform.localPosition.y, panels[i].transform.localPosition.z);
                            }
                            else
                            {
                                panels[i].transform.localPosition = new Vector3(0, panelPositions[panelToPositions[i]].localPosition.y, panelPositions[panelToPositions[i]].localPosition.z);
                                panelStages[i] = panelMoveStage.None;
                                panels[i].transform.GetChild(0).gameObject.SetActive(false);
                                positionInUse[panelToPositions[i]] = false;
                                panelToPositions[i] = -1;
                            }
                        }
                        else if (panelPositions[panelToPositions[i]].localPosition.x < 0)
                        {
                            if (panels[i].transform.localPosition.x + Time.deltaTime * 5 * newGameControl.speedFactor < 0)
                            {
                                panels[i].transform.localPosition = new Vector3(panels[i].transform.localPosition.x + Time.deltaTime * 5 * newGameControl.speedFactor, panels[i].transform.localPosition.y, panels[i].transform.localPosition.z);
                            }
                            else
                            {
                                panels[i].transform.localPosition = new Vector3(0, panelPositions[panelToPositions[i]].localPosition.y, panelPositions[panelToPositions[i]].localPosition.z);
                                panelStages[i] = panelMoveStage.None;
                                panels[i].transform.GetChild(0).gameObject.SetActive(false);
                                positionInUse[panelToPositions[i]] = false;
                                panelToPositions[i] = -1;
                            }
                        }
                        else
                        {
                            panels[i].transform.localPosition = new Vector3(0, panelPositions[panelToPositions[i]].localPosition.y, panelPositions[panelToPositions[i]].localPosition.z);
                            panelStages[i] = panelMoveStage.None;
                            panels[i].transform.GetChild(0).gameObject.SetActive(false);
                            positionInUse[panelToPositions[i]] = false;
                            panelToPositions[i] = -1;
                        }
                    }


                }
                else if (panelToPositions[i] >= 0 && positionInUse[panelToPositions[i]])
                {
                    positionInUse[panelToPositions[i]] = false;
                    panelToPositions[i] = -1;
                }
            }
        }
    }
}
