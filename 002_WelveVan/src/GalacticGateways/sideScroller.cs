/*
 * Scrolls the space scene around the player. Start caches the children of the starfields, streaks,
 * nebulas, walls and obstacles, and stacks the obstacles and the gate at fixed spacing.
 * ScrollAmount, called with a scroll amount and the player's height, moves the background layers
 * at different rates. It also wraps walls and obstacles back above the player once they fall
 * behind, and counts passed obstacles and gates through gameMain. A shared pair of light colours
 * is applied to walls and obstacles: anything placed beyond the gate takes the next colour, which
 * becomes the active one each time the gate is recycled. Tutorial pauses and the post-tutorial
 * challenge are also triggered from the obstacle positions here. ResetScroll restores lights,
 * walls, obstacles and gate for a new run.
 */
using UnityEngine;
using TALNETRO;

namespace GalacticGateways {
public class sideScroller : MonoBehaviour
{
    gameMain gm;

    Transform[] fastStarfield;
    Transform[] slowStarfield;
    Transform[] streaks;
    Transform[] nebula;
    Transform[] walls;
    GameObject[][] wallLights;

    /// <summary>
    /// Vertical gap between consecutive obstacles, in world units; the gate's placement and every
    /// recycling jump are multiples of it.
    /// </summary>
    float obstacleDistance = 10.5f;
    /// <summary>
    /// Per obstacle: set once it is more than 5 units below the player, and cleared when it is
    /// recycled, so each pass is counted once.
    /// </summary>
    bool[] obstacleFlags;
    obstacle[] obstacles;

    Transform gate;
    GameObject gateLaser;
    ParticleSystem gateParticles;
    /// <summary>
    /// Extra height added to a recycled obstacle's jump so that obstacles skip the gate's slot; it
    /// rises by three gaps when an obstacle would land on the gate and falls by three gaps when the
    /// gate moves.
    /// </summary>
    public float gateOffset;

    float obstacleStart;

    int activeLightColour = 0;
    int nextLightColour = 1;

    /// <summary>
    /// The last value returned by obstacle.Setup, passed into the next Setup call; -1 before the
    /// first call.
    /// </summary>
    int previousObstacleIndex = -1;

    void Start()
    {
        gm = GameObject.Find("Main Camera").GetComponent<gameMain>();

        Transform fast1 = GameObject.Find("Starfield 1").transform;
        fastStarfield = new Transform[fast1.childCount];
        for (int i = 0; i < fastStarfield.Length; i++) {
            fastStarfield[i] = fast1.GetChild(i);
        }

        Transform fast2 = GameObject.Find("Starfield 2").transform;
        slowStarfield = new Transform[fast2.childCount];
        for (int i = 0; i < slowStarfield.Length; i++) {
            slowStarfield[i] = fast2.GetChild(i);
        }

        Transform str = GameObject.Find("Streaks").transform;
        streaks = new Transform[str.childCount];
        for (int i = 0; i < streaks.Length; i++) {
            streaks[i] = str.GetChild(i);
            // Scatters each streak: x is anywhere in -10 to 10, and y moves by up to 10 either
            // way.
            streaks[i].transform.localPosition = new Vector3(Random.Range(-10f, 10f), streaks[i].transform.localPosition.y + Random.Range(-10f, 10f), streaks[i].transform.localPosition.z);
        }

        Transform neb = GameObject.Find("Nebulas").transform;
        nebula = new Transform[neb.childCount];
        for (int i = 0; i < nebula.Length; i++) {
            nebula[i] = neb.GetChild(i);
        }

        Transform wallList = GameObject.Find("Walls").transform;
        walls = new Transform[wallList.childCount];
        // A jagged array: one row of five colour lights per wall.
        wallLights = new GameObject[wallList.childCount][];
        for (int i = 0; i < walls.Length; i++) {
            walls[i] = wallList.GetChild(i);
            
            // Get each colour light for each wall
            Transform lightHolder = walls[i].Find("Lights");
            // Each wall needs light children "0" to "4", one per colour index; only the light for
            // activeLightColour is switched on.
            wallLights[i] = new GameObject[5];
            for (int j = 0; j < 5; j++) {
                wallLights[i][j] = lightHolder.Find("" + j).gameObject;
                if (j == activeLightColour) {
                    wallLights[i][j].SetActive(true);
                } else {
                    wallLights[i][j].SetActive(false);
                }
            }
        }

        Transform obstaclesHolder = GameObject.Find("Obstacles").transform;
        obstacles = new obstacle[obstaclesHolder.childCount];
        obstacleFlags = new bool[obstaclesHolder.childCount];

        for (int i = 0; i < obstacles.Length; i++) {
            obstacleFlags[i] = false;
            obstacles[i] = obstaclesHolder.GetChild(i).gameObject.GetComponent<obstacle>();
            // Each Setup call receives the previous call's result, so consecutive obstacles are
            // set up as a chain.
            int getPreviousObstacle = previousObstacleIndex;

            previousObstacleIndex = obstacles[i].Setup(getPreviousObstacle, activeLightColour);
            if (i > 0) {
                // Stacks obstacles above the first at fixed gaps: obstacle 3 ends up 3 × 10.5 =
                // 31.5 units above obstacle 0.
                obstacles[i].transform.position = new Vector3(obstacles[i].transform.position.x, obstacles[0].transform.position.y + (obstacleDistance * i), obstacles[i].transform.position.z);
            }
        }
        obstacleStart = obstacles[0].transform.position.y;

        gate = GameObject.Find("Gate").transform;
        gateParticles = gate.transform.Find("GateParticles").gameObject.GetComponent<ParticleSystem>();
        // The gate sits 13 gaps (136.5 units) above the first obstacle in the tutorial, and 10
        // gaps (105 units) otherwise.
        if (SceneManager.Instance.CheckTutorial()) {
            gate.transform.position = new Vector3(gate.transform.position.x, obstacles[0].transform.position.y + (obstacleDistance * 13), gate.transform.position.z);
        } else {
            gate.transform.position = new Vector3(gate.transform.position.x, obstacles[0].transform.position.y + (obstacleDistance * 10), gate.transform.position.z);
        }
        gateLaser = gate.Find("Gate_Beam").gameObject;
    }

    public void ResetScroll() {
        // Reset lighting
        activeLightColour = 0;
        nextLightColour = 1;

        // Walls are split by the sign of their world x, and each side is restacked in child order
        // at local y -10, -4, 2 and so on.
        int left = 0;
        int right = 0;
        for (int i = 0; i < walls.Length; i++) {
            if (walls[i].position.x < 0f) {
                walls[i].localPosition = new Vector3(walls[i].localPosition.x, -10f + 6f * left, walls[i].localPosition.z);
                left ++;
            } else {
                walls[i].localPosition = new Vector3(walls[i].localPosition.x, -10f + 6f * right, walls[i].localPosition.z);
                right ++;
            }

            for (int j = 0; j < 5; j++) {
                if (j == activeLightColour) {
                    wallLights[i][j].SetActive(true);
                } else {
                    wallLights[i][j].SetActive(false);
                }
            }
        }

        // In the tutorial, obstacles and the gate keep their current positions; only the lights,
        // walls and gate effects are reset.
        if (!SceneManager.Instance.CheckTutorial()) {
            for (int l = 0; l < obstacles.Length; l++) {
            obstacleFlags[l] = false;
            int getPreviousObstacle = previousObstacleIndex;

            previousObstacleIndex = obstacles[l].Setup(getPreviousObstacle, activeLightColour);
            obstacles[l].transform.position = new Vector3(obstacles[l].transform.position.x, obstacleStart + (obstacleDistance * l), obstacles[l].transform.position.z);
        }

        gate.transform.position = new Vector3(gate.transform.position.x, obstacles[0].transform.position.y + (obstacleDistance * 10), gate.transform.position.z);

        }
        gateLaser.SetActive(true);
        gateParticles.Play();
        gateOffset = 0f;

        // Cleared after the re-setup, so the next Setup chain started by ScrollAmount begins from
        // -1.
        previousObstacleIndex = -1;
    }

    void Update()
    {
        // Each streak moves one unit down every frame, with no time scaling; a streak is sent back
        // up only while gm.speed is above zero.
        if (streaks != null && streaks.Length > 0) {
            for (int i = 0; i < streaks.Length; i++) {
                if (streaks[i] != null) {
                    streaks[i].Translate(Vector3.down);
                    if (streaks[i].transform.localPosition.y < -20 && gm.speed > 0) {
                        // Respawns the streak 90 to 110 units higher, at a random x between -5 and
                        // 5.
                        streaks[i].transform.localPosition = new Vector3(Random.Range(-5f, 5f), streaks[i].transform.localPosition.y + Random.Range(90f, 110f), streaks[i].transform.localPosition.z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// amt is the distance scrolled and yPos is the player's height. The layers move at fractions
    /// of it: for amt 7, the fast stars move 1 unit, the slow stars 0.7 and the nebulas about 0.47.
    /// </summary>
    public void ScrollAmount(float amt, float yPos) {
        for (int i = 0; i < fastStarfield.Length; i++) {
            fastStarfield[i].Translate(Vector3.down * amt / 7);
            if (fastStarfield[i].transform.localPosition.y < -11f) {
                // Wraps a tile that has dropped below -11 up by 22 units, which keeps the layer's
                // tiles looping.
                fastStarfield[i].Translate(Vector3.up * 22);
            }
        }

        for (int i = 0; i < slowStarfield.Length; i++) {
            slowStarfield[i].Translate(Vector3.down * amt / 10);
            if (slowStarfield[i].transform.localPosition.y < -11f) {
                slowStarfield[i].Translate(Vector3.up * 22);
            }
        }

        for (int i = 0; i < nebula.Length; i++) {
            nebula[i].Translate(Vector3.down * amt / 15);
            if (nebula[i].transform.localPosition.y < -20.48f) {
                nebula[i].Translate(Vector3.up * 40.96f);
            }
        }

        // Move walls
        for (int i = 0; i < walls.Length; i++) {
            // A wall more than 15 units below the player jumps 30 units up, and its lights are
            // then recoloured.
            if (walls[i].position.y - yPos < -15f) {
                walls[i].Translate(Vector3.up * 30);
                for (int j = 0; j < 5; j++) {
                    // A wall placed beyond the gate takes the next colour, so the colour changes
                    // where the gate is.
                    if (walls[i].position.y > gate.transform.position.y) {
                        if (j == nextLightColour) {
                            wallLights[i][j].SetActive(true);
                        } else {
                            wallLights[i][j].SetActive(false);
                        }
                    } else {
                        if (j == activeLightColour) {
                            wallLights[i][j].SetActive(true);
                        } else {
                            wallLights[i][j].SetActive(false);
                        }
                    }
                }
            }
        }

        // For each obstacle, posRelPlayer is its height above the player; negative values mean it
        // is already behind.
        for (int i = 0; i < obstacles.Length; i++) {
            // Position relative to player primarily
            float posRelPlayer = obstacles[i].transform.position.y - yPos;

            // Tutorial code to pause game and teach players
            if (SceneManager.Instance.CheckTutorial()) {
                // For the first flag, pause the game before it passes the player
                if (SceneManager.Instance.tutorialStep == 0 && i == 0) {
                    // Tutorial step 0 pauses as soon as the first obstacle comes within 0.5 units
                    // above the player.
                    if (posRelPlayer <= 0.5f) {
                        // Pause and show the current tutorial step
                        gm.paused = true;
                        SceneManager.Instance.ShowInGameTutorial(false);
                    }
                } else if (SceneManager.Instance.tutorialStep > 0) {
                    // Step n pauses at obstacle 2n, and only once obstacle 2n−1 is flagged as
                    // passed; for example, step 2 stops at obstacle 4 after obstacle 3 has passed.
                    int indexToPause = SceneManager.Instance.tutorialStep * 2;
                    // For any flag beyond the first one, pause the game once you pass the player (+ a little offset)
                    if (i == indexToPause && posRelPlayer <= 0.5f && obstacleFlags[i - 1]) {
                        // Pause and show the current tutorial step
                        gm.paused = true;
                        SceneManager.Instance.ShowInGameTutorial(false);
                    }
                }

                // Reset for the previous step
                int indexToReset = (SceneManager.Instance.tutorialStep - 1) * 2;
                // The obstacle of the previous step, (step−1)×2, triggers ResetClick once it is
                // 7.5 units behind and flagged; at step 0 this index is -2, which matches no
                // obstacle.
                if (i == indexToReset && posRelPlayer < -7.5f && obstacleFlags[i]) {
                    gm.ResetClick();
                }
            } else {
                // After the tutorial is finished, the challenge is shown on every frame while
                // obstacle 0 is between 1 and 5 units behind and not yet flagged, and ResetClick
                // fires once obstacle 4 is 7.5 units behind.
                if (SceneManager.Instance.tutorialStep > SceneManager.Instance.maxTutorialStep) {
                    if (i == 0 && posRelPlayer <= -1f && obstacleFlags[i] == false) {
                        SceneManager.Instance.ShowInGameChallenge();
                    }
                    if (i == 4 && posRelPlayer < -7.5f && obstacleFlags[i]) {
                        gm.ResetClick();
                    }
                }
            }
            
            if (posRelPlayer < -5f && obstacleFlags[i] == false) {
                obstacleFlags[i] = true;

                // Only obstacles whose IsShowObstacle is true count toward the score.
                if (obstacles[i].IsShowObstacle) {
                    gm.PassedObstacle();
                }
            }

            if (posRelPlayer < -15f) {
                // This is an exact float comparison: it adds three gaps (31.5 units) only when the
                // jump would land precisely on the gate's height.
                if (obstacles[i].transform.position.y + (obstacleDistance * 5f) + gateOffset == gate.position.y) {
                    gateOffset += obstacleDistance * 3f;
                }
                obstacleFlags[i] = false;
                // The normal jump is five gaps, 52.5 units, plus the current gate offset.
                obstacles[i].transform.Translate(Vector3.up * (obstacleDistance * 5 + gateOffset));
                
                // Obstacles recycled beyond the gate are set up with the next colour, and those
                // before it with the active colour.
                if (obstacles[i].transform.position.y > gate.transform.position.y) {
                    int getPreviousObstacle = previousObstacleIndex;
                    previousObstacleIndex = obstacles[i].Setup(getPreviousObstacle, nextLightColour);
                } else {
                    int getPreviousObstacle = previousObstacleIndex;
                    previousObstacleIndex = obstacles[i].Setup(getPreviousObstacle, activeLightColour);


                }
            }
        }

        // The laser being active is the guard that makes PassedGate fire once per gate; the laser
        // is switched on again when the gate recycles.
        if (gate.position.y - yPos < -5f && gateLaser.activeSelf) {
            gateParticles.Stop();
            gateLaser.SetActive(false);
            gm.PassedGate();
        } else if (gate.position.y - yPos < -15f) {
            gateLaser.SetActive(true);
            gateParticles.Play();
            // The jump uses the offset from before the decrement: with gateOffset 31.5, the gate
            // rises 105 + 31.5 = 136.5 units.
            float moveDist = (obstacleDistance * 10f) + gateOffset;
            gateOffset -= obstacleDistance * 3f;
            gate.Translate(Vector3.up * moveDist);

            // Change color of walls more
            activeLightColour = nextLightColour;
            // Colours cycle through 0 to 4: when next is 4, active becomes 4 and next becomes 0.
            nextLightColour = (nextLightColour + 1) % 5;
        }
    }

}
}
