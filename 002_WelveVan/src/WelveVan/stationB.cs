/*
 * Animates cards between door-covered spots. StartPanel takes a free card from the shared
 * PanelPool, claims a random start spot and a different random destination in positionLocks, and
 * places the card at the start. UpdateStation then moves each card through its stages: the start
 * doors open, the card rises 5 units in z, crosses in the x-y plane, lowers, and the destination
 * doors close. It releases both spots once their doors are shut. PrepareStation resets card poses
 * and closes every door, and hiding completes at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace WelveVan
{
    public class stationB : MonoBehaviour, station
    {
        /// <summary>
        /// Stages in running order; None marks an idle card, and only UpdateStation advances them.
        /// </summary>
        enum panelMoveStage { Open, Out, Across, In, Close, None};
        GameObject[] panels;
        Transform[] panelPositions;
        /// <summary>
        /// True while a spot is some card's start or destination; it is cleared only after that
        /// spot's doors are shut again.
        /// </summary>
        bool[] positionLocks;

        /// <summary>
        /// Per spot, index 0 is the left door (open at +90 degrees about z) and index 1 the right
        /// door (open at -90).
        /// </summary>
        Transform[,] doorPieces;

        panelMoveStage[] panelStages;

        /// <summary>
        /// Spot each card started from, or -1 when it holds none; panelDests works the same way for
        /// destinations.
        /// </summary>
        int[] panelStarts;
        int[] panelDests;

        private void Awake()
        {
            Transform panelPool = GameObject.Find("PanelPool").transform;
            panels = new GameObject[panelPool.childCount];
            panelDests = new int[panelPool.childCount];
            panelStarts = new int[panelPool.childCount];
            panelStages = new panelMoveStage[panelPool.childCount];
            for (int i = 0; i < panelPool.childCount; i++)
            {
                panelStarts[i] = -1;
                panelDests[i] = -1;
                panels[i] = panelPool.GetChild(i).gameObject;
                panelStages[i] = panelMoveStage.None;
            }

            Transform positions = transform.Find("Station_B_Env");
            panelPositions = new Transform[positions.childCount];
            doorPieces = new Transform[positions.childCount, 2];
            positionLocks = new bool[positions.childCount];
            for (int i = 0; i < panelPositions.Length; i++)
            {
                panelPositions[i] = positions.GetChild(i);
                positionLocks[i] = false;
                // Find returns null when a name is missing, so each spot child must hold this
                // helper with both door children under it.
                doorPieces[i, 0] = panelPositions[i].Find("Station_B_Door_Place_Helper").Find("Station_B_Door_L");
                doorPieces[i, 1] = panelPositions[i].Find("Station_B_Door_Place_Helper").Find("Station_B_Door_R");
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
                // World identity rotation makes Translate along the card's own forward axis, as
                // used in the Out and In stages, move it along world z, the axis those stages
                // compare against.
                panels[i].transform.rotation = Quaternion.identity;
            }

            for (int i = 0; i < panelPositions.Length; i++)
            {
                doorPieces[i, 0].localRotation = Quaternion.identity;
                doorPieces[i, 1].localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// This station never reparents cards, so nothing needs restoring on unload.
        /// </summary>
        public void UnloadStation()
        {

        }


        public void Disable()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the index of the card it started, or -1 when every card is busy or fewer than
        /// two spots are unlocked. A card is free
        /// only if it is hidden and both its spot slots are -1. This also keeps a card whose doors
        /// are still closing from being reused.
        /// </summary>
        public int StartPanel()
        {
            int panelIndex = -1;
            for (int i = 0; i < panels.Length; i++)
            {
                if (!panels[i].transform.GetChild(0).gameObject.activeSelf && panelDests[i] < 0 && panelStarts[i] < 0)
                {
                    panelIndex = i;
                    break;
                }
            }
            // Start and destination must differ, so two unlocked spots are needed; this also
            // guarantees that both wrap-around probes below stop.
            if (panelIndex >= 0 && CountFreePositions() < 2)
                panelIndex = -1;
            if (panelIndex >= 0)
            {
                panels[panelIndex].transform.GetChild(0).gameObject.SetActive(true);
                // Random start, then the first unlocked spot at or after it with wrap-around: with
                // locks [free, locked, free, free] a roll of 1 gives 2. Locking it before the
                // destination probe keeps the two spots apart.
                panelStarts[panelIndex] = Random.Range(0, panelPositions.Length);
                while (positionLocks[panelStarts[panelIndex]])
                {
                    panelStarts[panelIndex]++;
                    panelStarts[panelIndex] = panelStarts[panelIndex] % panelPositions.Length;
                }
                positionLocks[panelStarts[panelIndex]] = true;
                panelDests[panelIndex] = Random.Range(0, panelPositions.Length);
                while (positionLocks[panelDests[panelIndex]])
                {
                    panelDests[panelIndex]++;
                    panelDests[panelIndex] = panelDests[panelIndex] % panelPositions.Length;
                }
                positionLocks[panelDests[panelIndex]] = true;
                panelStages[panelIndex] = panelMoveStage.Open;
                panels[panelIndex].transform.position = panelPositions[panelStarts[panelIndex]].position;
            }
            return panelIndex;
        }

        private int CountFreePositions()
        {
            int free = 0;
            for (int i = 0; i < positionLocks.Length; i++)
                if (!positionLocks[i]) free++;
            return free;
        }

        /// <summary>
        /// There is nothing to animate on hide, so isHidden reports true immediately.
        /// </summary>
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
            // Speeds below are per second at a speed factor of 1; every step is scaled by
            // Time.deltaTime and newGameControl.speedFactor.
            for (int i = 0; i < panels.Length; i++)
            {
                
                if (panels[i].transform.GetChild(0).gameObject.activeSelf)
                {
                    // Open: turns the start doors apart at 50 degrees per second until the left
                    // door reads 90 or more, then snaps them to 90 and -90. This is a plain if, so
                    // a card that reaches Out also moves out in the same call.
                    if (panelStages[i] == panelMoveStage.Open)
                    {
                        if (doorPieces[panelStarts[i], 0].localRotation.eulerAngles.z < 90)
                        {
                            doorPieces[panelStarts[i], 0].Rotate(Vector3.forward * Time.deltaTime * 50f * newGameControl.speedFactor);
                            doorPieces[panelStarts[i], 1].Rotate(Vector3.forward * Time.deltaTime * -50f * newGameControl.speedFactor);
                        }
                        else
                        {
                            doorPieces[panelStarts[i], 0].localRotation = Quaternion.Euler(0, 0, 90);
                            doorPieces[panelStarts[i], 1].localRotation = Quaternion.Euler(0, 0, -90);
                            panelStages[i] = panelMoveStage.Out;

                        }
                    }

                    // Out: rises 5 units per second until world z would pass the start spot's z
                    // plus 5, then clamps there; with the spot at 0, a card at 4.95 and a step of
                    // 0.1 is set to 5.
                    if (panelStages[i] == panelMoveStage.Out)
                    {
                        if (panels[i].transform.position.z + Time.deltaTime * 5 * newGameControl.speedFactor < panelPositions[panelStarts[i]].position.z + 5)
                        {
                            panels[i].transform.Translate(Vector3.forward * Time.deltaTime * 5 * newGameControl.speedFactor);
                        }
                        else
                        {
                            panels[i].transform.position = new Vector3(panels[i].transform.position.x, panels[i].transform.position.y, panelPositions[panelStarts[i]].position.z + 5);
                            panelStages[i] = panelMoveStage.Across;
                        }
                    }
                    else
                    if (panelStages[i] == panelMoveStage.Across)
                    {
                        // Across: shuts the start doors. Euler z reads back in 0 to 360, so an
                        // open door falls in (0, 91] and keeps turning. A door that turned past
                        // zero reads near 360, or reads exactly 0, and is snapped closed. The 91
                        // bound leaves slack above a snapped 90.
                        if (!(doorPieces[panelStarts[i], 0].localRotation.eulerAngles.z > 0 && doorPieces[panelStarts[i], 0].localRotation.eulerAngles.z <= 91))
                        {
                            doorPieces[panelStarts[i], 0].localRotation = Quaternion.identity;
                            doorPieces[panelStarts[i], 1].localRotation = Quaternion.identity;
                        }
                        else
                        {
                            doorPieces[panelStarts[i], 0].Rotate(Vector3.forward * Time.deltaTime * -50f * newGameControl.speedFactor);
                            doorPieces[panelStarts[i], 1].Rotate(Vector3.forward * Time.deltaTime * 50f * newGameControl.speedFactor);
                        }
                        if (doorPieces[panelDests[i], 0].localRotation.eulerAngles.z < 90)
                        {
                            doorPieces[panelDests[i], 0].Rotate(Vector3.forward * Time.deltaTime * 50f * newGameControl.speedFactor);
                            doorPieces[panelDests[i], 1].Rotate(Vector3.forward * Time.deltaTime * -50f * newGameControl.speedFactor);
                        }
                        else
                        {
                            doorPieces[panelDests[i], 0].localRotation = Quaternion.Euler(0, 0, 90);
                            doorPieces[panelDests[i], 1].localRotation = Quaternion.Euler(0, 0, -90);
                        }
                        // Unit direction from the start spot to the destination in x-y only, so
                        // the card keeps the z it reached in Out.
                        Vector3 direction = panelPositions[panelDests[i]].position - panelPositions[panelStarts[i]].position;
                        direction = new Vector3(direction.x, direction.y, 0);
                        direction = Vector3.Normalize(direction);
                        // The right-hand side is just one step's length. The card steps at 2.5
                        // units per second while more than a step remains to the point 5 above the
                        // destination; otherwise it snaps onto that point to avoid overshooting.
                        if (Vector3.Distance(panels[i].transform.position, panelPositions[panelDests[i]].position + Vector3.forward * 5) >
                            Vector3.Distance(panels[i].transform.position, panels[i].transform.position + direction * Time.deltaTime * 2.5f * newGameControl.speedFactor))
                        {
                            panels[i].transform.Translate(direction * Time.deltaTime * 2.5f * newGameControl.speedFactor);
                        }
                        else
                        {
                            panels[i].transform.position = panelPositions[panelDests[i]].position + Vector3.forward * 5;
                            panelStages[i] = panelMoveStage.In;
                        }
                    }
                    else if (panelStages[i] == panelMoveStage.In)
                    {
                        // In: lowers at 5 units per second, then lands exactly on the destination
                        // spot.
                        if (panels[i].transform.position.z - Time.deltaTime * 5 * newGameControl.speedFactor > panelPositions[panelDests[i]].position.z)
                        {
                            panels[i].transform.Translate(Vector3.back * Time.deltaTime * 5 * newGameControl.speedFactor);
                        }
                        else
                        {
                            panels[i].transform.position = panelPositions[panelDests[i]].position;
                            panelStages[i] = panelMoveStage.Close;
                        }
                    }
                    else if (panelStages[i] == panelMoveStage.Close)
                    {
                        // Close: applies the same wrap test to the destination doors. Once they
                        // are shut, both spots unlock, the slots return to -1 and the task card is
                        // hidden, which frees the card.
                        if (!(doorPieces[panelDests[i], 0].localRotation.eulerAngles.z > 0 && doorPieces[panelDests[i], 0].localRotation.eulerAngles.z <= 91))
                        {
                            doorPieces[panelDests[i], 0].localRotation = Quaternion.identity;
                            doorPieces[panelDests[i], 1].localRotation = Quaternion.identity;
                            positionLocks[panelStarts[i]] = false;
                            positionLocks[panelDests[i]] = false;
                            panelStarts[i] = -1;
                            panelDests[i] = -1;
                            panelStages[i] = panelMoveStage.None;
                            panels[i].transform.GetChild(0).gameObject.SetActive(false);
                        }
                        else
                        {
                            doorPieces[panelDests[i], 0].Rotate(Vector3.forward * Time.deltaTime * -50f * newGameControl.speedFactor);
                            doorPieces[panelDests[i], 1].Rotate(Vector3.forward * Time.deltaTime * 50f * newGameControl.speedFactor);
                        }


                    }

                    
                }
                else
                {
                    // Task card inactive while spots are still held: each held spot's doors turn
                    // shut, then that spot alone is unlocked and its slot set to -1. So start and
                    // destination may be freed on different calls.
                    if (panelStarts[i] >= 0)
                    {
                        if (positionLocks[panelStarts[i]])
                        {
                            if (doorPieces[panelStarts[i], 0].localRotation.eulerAngles.z > 0 && doorPieces[panelStarts[i], 0].localRotation.eulerAngles.z <= 91)
                            {
                                doorPieces[panelStarts[i], 0].Rotate(Vector3.forward * Time.deltaTime * -50f * newGameControl.speedFactor);
                                doorPieces[panelStarts[i], 1].Rotate(Vector3.forward * Time.deltaTime * 50f * newGameControl.speedFactor);
                            }
                            else
                            {
                                positionLocks[panelStarts[i]] = false;
                                panelStarts[i] = -1;
                            }
                        }
                        
                    }
                    if (panelDests[i] >= 0)
                    {
                        if (positionLocks[panelDests[i]])
                        {
                            if (doorPieces[panelDests[i], 0].localRotation.eulerAngles.z > 0 && doorPieces[panelDests[i], 0].localRotation.eulerAngles.z <= 91)
                            {
                                doorPieces[panelDests[i], 0].Rotate(Vector3.forward * Time.deltaTime * -50f * newGameControl.speedFactor);
                                doorPieces[panelDests[i], 1].Rotate(Vector3.forward * Time.deltaTime * 50f * newGameControl.speedFactor);
                            }
                            else
                            {
                                positionLocks[panelDests[i]] = false;
                                panelDests[i] = -1;
                            }
                        }
                        
                    }
                }


            }
        }
    }
}
