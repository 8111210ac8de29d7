/*
 * Runs a Unity puzzle where the player drags coloured paths between pairs of endpoint squares on a
 * square grid, trying to join every pair and fill every cell before a countdown ends. Each board
 * is made by laying random walks in gridValues. Only the two ends of each walk are kept, in
 * nodeLocations, and one scene object is built per cell. During play a drawn path is a linked
 * chain in nextLineSegments that starts at an endpoint, with (-1, -1) meaning no link.
 * UpdatePaths, ClearPathsFromPosition and ReplenishLineBreaks edit these chains, and tails of
 * other colours cut by a drag are kept in lineBreaks until release. Releasing calls ClearDrag,
 * which checks for a win; Update then scores the board and starts the next one, while UpdateTime
 * ends the run when time is up.
 */
namespace PipeStripes
{
    using System;
    using System.Collections;
    using UnityEngine;
    using TALNETRO;

    public class main : MonoBehaviour
    {
        public const string KEY_1 = "KEY_1_PLACEHOLDER";
        public const string KEY_2 = "KEY_2_PLACEHOLDER";

        /// <summary>
        /// Board side length in cells. Start, NewGrid and the tutorial change it; SetupVariables
        /// sizes every per-cell array from it, so a new value must be followed by SetupVariables
        /// before any cell is indexed.
        /// </summary>
        int gridSize = 5;
        /// <summary>
        /// Ceiling on colour indices. Arrays indexed by colour have maxNumberOfNodes + 1 rows so
        /// index 15 is valid, and PopulateGrid stops starting walks once indexValue + 1 reaches it,
        /// so a board holds at most 14 paths.
        /// </summary>
        int maxNumberOfNodes = 15;

        /// <summary>
        /// Colour index per cell, indexed [x, y] with x the column and y the row; 0 means empty.
        /// During generation it holds the whole random walks, afterwards only the endpoints, and
        /// during play the cells of drawn paths as well.
        /// </summary>
        private int[,] gridValues;
        /// <summary>
        /// Index 0 is fully transparent, so empty cells get an invisible indicator in
        /// SetGridColours; indices 1 to 15 each get an opaque colour in Start.
        /// </summary>
        public Color[] gridColours;
        private GameObject[,] gridObjects;
        /// <summary>
        /// The material of each cell's Quad child; SetGridColours writes the cell's colour into it.
        /// </summary>
        private Material[,] gridIndicatorMats;
        private GameObject linePrefab;

        private GameObject nodePrefab;

        /// <summary>
        /// Colour index of the path being dragged. 0 means no drag is in progress, which is what
        /// sends Update's pressed-button handling to CheckClickableDot instead of
        /// CheckClickableBoard.
        /// </summary>
        private int activeNodeIndex = 0;
        /// <summary>
        /// Current tip of the drag. CheckClickableBoard extends only to cells one step from here,
        /// and UpdateActiveNodeLocation moves it to the end of the chain after each change.
        /// </summary>
        private Vector2Int activeNodeLocation = new Vector2Int(0, 0);
        /// <summary>
        /// The cell the drag began on; arriving back at this same endpoint is not counted as
        /// completing the pair.
        /// </summary>
        private Vector2Int starterNodeLocation = new Vector2Int(0, 0);
        /// <summary>
        /// Two endpoints per colour index, in [index, 0] and [index, 1], filled by PopulateGrid's
        /// scan that runs x outer and y inner; (-1, -1) marks a colour absent from the board.
        /// </summary>
        private Vector2Int[,] nodeLocations;
        private Vector2Int[] pathOrigins;

        private GameObject[,] lineSegments;
        /// <summary>
        /// For each cell, the next cell of the path leaving it, forming a singly linked chain from
        /// one endpoint; (-1, -1) ends the chain. Either endpoint can head the chain, depending on
        /// where the drag started, so readers such as CheckForWin and DrawLineParticles try both.
        /// </summary>
        private Vector2Int[,] nextLineSegments;
        /// <summary>
        /// Set once the dragged path reaches its partner endpoint; while set, Update hides the
        /// finger marker and stops extending the path until the button is released.
        /// </summary>
        private bool connectionLock = false;
        /// <summary>
        /// Particle marker that follows the finger during a drag; it is hidden by moving it to y =
        /// -20.
        /// </summary>
        private ParticleSystem sphereMarker;

        private Vector2Int[] breakOrigins;
        /// <summary>
        /// For cells of other colours cut by the current drag, the link that was removed, so
        /// ReplenishLineBreaks can regrow the tail if the drag backs off. ClearDrag wipes it on
        /// release, which makes any remaining cut permanent.
        /// </summary>
        private Vector2Int[,] lineBreaks;

        /// <summary>
        /// Set by ClearDrag when CheckForWin passes, and consumed by the next Update, which scores
        /// the board and requests the next one.
        /// </summary>
        private bool won = false;
        /// <summary>
        /// Set when the timer runs out; from then on Update stops before handling input and
        /// ClickedButton ignores buttons.
        /// </summary>
        private bool lost = false;
        private TextMesh scoreDisplay;
        private TextMesh timeDisplay;
        /// <summary>
        /// Seconds used so far out of puzzleTime. Skipping a board adds 5 and solving one subtracts
        /// gridSize, so it can go below zero early in a run.
        /// </summary>
        private float currentPuzzleTime = 0.0f;

        /// <summary>
        /// Length of a run in seconds; the run ends once currentPuzzleTime reaches it.
        /// </summary>
        int puzzleTime = 60;
        private Animator uiAnimations;
        private Animator almostAnim;
        /// <summary>
        /// World units per cell. 8.5 divided by gridSize keeps the board about 8.5 units wide
        /// whatever the cell count, e.g. 1.7 for 5 cells.
        /// </summary>
        float sizeMultiplier = 1.0f;

        /// <summary>
        /// Solved-board count for the run; it is written as a decimal string through
        /// EncryptedVariable and read back through GetDecryptedInt.
        /// </summary>
        private EncryptedGameVariable puzzlesSolved = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        /// <summary>
        /// Lets the 'almost done' animation play once per board; Start and NewGrid reset it.
        /// </summary>
        bool showAlmost = true;
        public GameObject squareObj;
        GameObject titleObj;
        /// <summary>
        /// True from the moment a new board is requested until PopulateGrid finishes; Update
        /// ignores drag input meanwhile.
        /// </summary>
        bool generatingGrid = true;
        TextMeshWithShadow _textMeshWithShadow = null;

        ParticleSystem lineParticle;
        /// <summary>
        /// Preallocated burst effects reused in rotation; each index field is the next slot to fire
        /// and wraps with modulo.
        /// </summary>
        ParticleSystem[] lineParticlePool;
        int lineParticleIndex = 0;
        ParticleSystem nodeParticle;
        ParticleSystem[] nodeParticlePool;
        int nodeParticleIndex = 0;

        Camera _camera = null;
        BlurOptimizedCamera _blurCamera = null;

        /// <summary>
        /// Starts true; Update returns before handling time or input while it is set, except where
        /// the tutorial clears it.
        /// </summary>
        public bool paused = true;
        /// <summary>
        /// True from Start until RestartGame; while set, Update keeps rebuilding a random demo
        /// board.
        /// </summary>
        private bool _onMainMenu;
        private float _lastSwitch;
        // -----------------------------------------------------------------

        void Awake()
        {
            // The Help button activates this object, and Update stops handling input while it is
            // active.
            titleObj = GameObject.Find("TitleObj");

            _camera = GetComponent<Camera>();
            if (_camera != null)
            {
                // A blur component is attached to this object's camera and started at once;
                // OnRestart lifts it when play begins.
                _blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
                if (_blurCamera != null)
                {
                    _blurCamera.Blur(.01f);
                }
            }
        }

        private void OnEnable()
        {
            // Subscribed only while enabled; OnDisable removes the same handlers so scene events
            // don't call into a disabled component.
            Scene.onRestart += OnRestart;
            Scene.onPause += OnPause;
        }

        private void OnDisable()
        {
            Scene.onRestart -= OnRestart;
            Scene.onPause -= OnPause;
        }

        /// <summary>
        /// Scene restart handler: lifts the camera blur, when one was added, before resetting the
        /// run.
        /// </summary>
        void OnRestart()
        {
            if (_blurCamera!=null)
            {
                _blurCamera.UnBlur(.5f);
            }

            RestartGame();
        }

        void OnPause(bool isPause)
        {
            // During tutorial step 0 a pause event can only pause: it pauses and shows the
            // tutorial panel if play was running and is ignored otherwise, leaving Update to
            // resume once the tutorial is ready. Outside that case paused simply follows the
            // event.
            if ( SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep==0)
            {
                if (paused==false)
                {
                    paused = true;
                    SceneManager.Instance.ShowInGameTutorial(true);
                }
            }
            else 
            {
                paused = isPause;
                
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            lineParticle = GameObject.Find("Kinetic_Line_Burst").GetComponent<ParticleSystem>();
            // 250 line bursts cover 50 path links (5 bursts per link in DrawLineParticles) before
            // a burst is reused.
            lineParticlePool = new ParticleSystem[250];

            // Slot 0 reuses the scene's own effect, so the loop starts at 1 and parks each clone
            // 100 units below the origin, out of view.
            for (int i = 1; i < lineParticlePool.Length; i++)
            {
                lineParticlePool[i] = Instantiate(lineParticle, Vector3.down * 100, Quaternion.identity);
            } 
            lineParticlePool[0] = lineParticle;

            nodeParticle = GameObject.Find("Kinetic_Node_Burst").GetComponent<ParticleSystem>();
            // Four node bursts, two per completed path, so the bursts of two consecutive
            // connections can play at once.
            nodeParticlePool = new ParticleSystem[4];

            for (int i = 1; i < nodeParticlePool.Length; i++)
            {
                nodeParticlePool[i] = Instantiate(nodeParticle, Vector3.down * 100, Quaternion.identity);
            } 
            nodeParticlePool[0] = nodeParticle;

            // The menu track is restarted only when it isn't already playing, so music that is
            // running is not cut off.
            if (!AudioManager.IsPlaying("KC Splash-Score BGM Loop 1", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("KC Splash-Score BGM Loop 1", SoundType.MUSIC, 0.5f);
            }
            
            // These objects are looked up by name; each must exist in the scene with the named
            // component, or a later access fails.
            sphereMarker = GameObject.Find("Finger Mark").GetComponent<ParticleSystem>();
            timeDisplay = GameObject.Find("TimerDisp").GetComponent<TextMesh>();
            scoreDisplay = GameObject.Find("ScoreDisp").GetComponent<TextMesh>();

            uiAnimations = GameObject.Find("UI").GetComponent<Animator>();
            almostAnim = GameObject.Find("AlmostDone").GetComponent<Animator>();
            _textMeshWithShadow = almostAnim.GetComponentInChildren<TextMeshWithShadow>();

            gridSize = 0;
            sizeMultiplier = 9.0f / gridSize;

            // Colour table indexed by path number, 16 entries for indices 0 to maxNumberOfNodes,
            // with 0 transparent for empty cells.
            gridColours = new Color[maxNumberOfNodes + 1];
            gridColours[0] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            gridColours[4] = new Color(0.8f, 0.137254903f, 0.113725491f, 1f);
            gridColours[13] = new Color(0.945098042f, 0.121568628f, 0.337254912f, 1f);
            gridColours[10] = new Color(0.92156863f, 0.3529412f, 0.27450982f, 1f);
            gridColours[6] = new Color(0.9254902f, 0.6431373f, 0.27450982f, 1f);
            gridColours[5] = new Color(0.9411765f, 0.85490197f, 0.1254902f, 1f);
            gridColours[14] = new Color(0.49803922f, 0.92156863f, 0f, 1f);
            gridColours[1] = new Color(0.10980392f, 0.63529414f, 0.003921569f, 1f);
            gridColours[8] = new Color(0f, 0.63529414f, 0.5529412f, 1f);
            gridColours[2] = new Color(0.12156863f, 0.8f, 0.94509804f, 1f);
            gridColours[7] = new Color(0.1254902f, 0.5294118f, 0.9411765f, 1f);
            gridColours[9] = new Color(0.6431373f, 0.1254902f, 0.9411765f, 1f);
            gridColours[11] = new Color(0.50980395f, 0.003921569f, 0.26666668f, 1f);
            gridColours[3] = new Color(0.945098042f, 0.121568628f, 0.78039217f, 1f);
            gridColours[12] = new Color(0.72156864f, 0.72156864f, 0.72156864f, 1f);
            gridColours[15] = new Color(0.2509804f, 0.2509804f, 0.2509804f, 1f);

            // Allocated once here because its size doesn't depend on gridSize; SetupVariables only
            // resets its contents for each board.
            nodeLocations = new Vector2Int[maxNumberOfNodes + 1, 2];
 

            if (_textMeshWithShadow != null)
            {
                _textMeshWithShadow.SetText("Almost done!" +Environment.NewLine + "All grid units must" + Environment.NewLine+ "be completed!");
            }

            // Start leaves the component on the main menu with a 5x5 demo board (8.5 / 5 = 1.7
            // units per cell); RestartGame later replaces it with a playable board.
            _onMainMenu = true;
            _lastSwitch = 0.0f;
            gridSize = 5;
            sizeMultiplier = 8.5f / gridSize;
            showAlmost = true;

            // Order matters: SetupVariables allocates the arrays that GenerateGrid fills with cell
            // objects, and PopulateGrid reads both.
            SetupVariables();
            GenerateGrid();
            StartCoroutine(PopulateGrid());
        }

        /// <summary>
        /// Reallocates every per-cell array at the current gridSize and sets all links, breaks and
        /// endpoints to (-1, -1). The explicit fill is needed because a fresh Vector2Int array
        /// holds (0, 0), which is a real cell.
        /// </summary>
        private void SetupVariables()
        {
            gridValues = new int[gridSize, gridSize];
            gridObjects = new GameObject[gridSize, gridSize];
            gridIndicatorMats = new Material[gridSize, gridSize];

            for (int i = 0; i <= maxNumberOfNodes; i++)
            {
                nodeLocations[i, 0] = new Vector2Int(-1, -1);
                nodeLocations[i, 1] = new Vector2Int(-1, -1);
            }

            lineSegments = new GameObject[gridSize, gridSize];
            nextLineSegments = new Vector2Int[gridSize, gridSize];

            lineBreaks = new Vector2Int[gridSize, gridSize];

            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    nextLineSegments[i, j] = new Vector2Int(-1, -1);
                    lineBreaks[i, j] = new Vector2Int(-1, -1);
                }
            }
        }

        /// <summary>
        /// Builds one cell object per grid position under a fresh 'Generated Grid' parent,
        /// replacing any earlier parent together with its children, and records each cell's object
        /// and indicator material.
        /// </summary>
        private void GenerateGrid()
        {
            var gridParent = GameObject.Find("Generated Grid");
            if (gridParent != null)
            {
                Destroy(gridParent);
            }

            var topLevelGridParent = new GameObject("Generated Grid");

            for (int i = 0; i < gridSize; i++)
            {
                // One child object per row groups that row's cells.
                GameObject localParent = new GameObject("Line " + i);
                localParent.transform.parent = topLevelGridParent.transform;
                for (int j = 0; j < gridSize; j++)
                {
                    // squareObj must have a Quad child with a Renderer and a square component;
                    // later code reads both from every cell.
                    var newObj = GameObject.Instantiate(squareObj);

                    // Row i sits at height i and column j at width j, so the arrays are filled as
                    // [j, i], that is [x, y], with y growing upward.
                    newObj.transform.position = new Vector3(j * sizeMultiplier, i * sizeMultiplier, 0);
                    newObj.transform.localScale = newObj.transform.localScale * sizeMultiplier;
                    newObj.transform.parent = localParent.transform;
                    gridValues[j, i] = 0;
                    gridObjects[j, i] = newObj;
                    gridIndicatorMats[j, i] = gridObjects[j, i].transform.Find("Quad").gameObject.GetComponent<Renderer>().material;
                }
            }

            // Moves the board so its cells centre on the origin. For 5 cells at 1.7 units, centres
            // run 0 to 6.8; shifting by -4.25 and then +0.85 puts x from -3.4 to 3.4, while y ends
            // 0.5 lower, from -3.9 to 2.9.
            topLevelGridParent.transform.Translate(Vector3.left * gridSize * sizeMultiplier / 2 + Vector3.down * gridSize * sizeMultiplier / 2);

            // Moving up .5 in the `y`axis due to weirdness in pwn positioning in unity-inspector.
            topLevelGridParent.transform.Translate(Vector3.right * sizeMultiplier * 0.5f + Vector3.up * (sizeMultiplier * 0.5f - 0.5f));
        }

        /// <summary>
        /// Destroys each cell object of the current board; the row and board parents stay until
        /// GenerateGrid replaces them. It reads gridObjects at the current gridSize, so it must run
        /// before gridSize changes.
        /// </summary>
        private void DestroyGrid()
        {
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    Destroy(gridObjects[j, i]);
                }
            }
        }

        /// <summary>
        /// Generates a solvable board. Random walks claim cells in gridValues until every cell is
        /// taken, while nodeHolder keeps only each walk's two ends; an attempt that strands an
        /// empty cell, makes a short walk or runs out of indices is wiped and restarted. The walk
        /// cells are then discarded and only the endpoints form the puzzle. It never yields before
        /// finishing, so StartCoroutine completes the whole generation in the calling frame.
        /// </summary>
        IEnumerator PopulateGrid()
        {
            // Endpoints only, in the same [x, y] layout as gridValues; it becomes gridValues once
            // a board is accepted.
            int[,] nodeHolder = new int[gridSize, gridSize];
            int indexValue = 0;
            bool choseGrid = false;


            while (!choseGrid)
            {
                bool failedToGenerate = false;

                // Off the main menu, the tutorial uses a fixed 3x3 board: colour 1 joins (0,0) to
                // (0,2) up the left column, and colour 2 joins (1,2) to (2,2), which fills the
                // board only by snaking through the two right columns. It is accepted without any
                // walks.
                if (SceneManager.Instance.CheckTutorial() && !_onMainMenu)
                {
                    nodeHolder[0, 0] = 1;
                    nodeHolder[0, 1] = 0;
                    nodeHolder[0, 2] = 1;
                    nodeHolder[1, 2] = 2;
                    nodeHolder[1, 1] = 0;
                    nodeHolder[1, 0] = 0;
                    nodeHolder[2, 0] = 0;
                    nodeHolder[2, 1] = 0;
                    nodeHolder[2, 2] = 2;
                    choseGrid = true;
                    continue;
                }

                // Keeps adding walks while the last one succeeded, cells are still empty, no empty
                // cell is stranded and another index is left. GridIsBroken is not a pure test:
                // each call may move an endpoint into a stranded neighbouring cell, extending that
                // path in both gridValues and nodeHolder.
                while (!failedToGenerate && (!GridIsValid() && (!GridIsBroken(nodeHolder))) && indexValue + 1 < maxNumberOfNodes)
                {
                    indexValue += 1;
                    int newIndex = indexValue;
                    Vector2Int startSquare = FindRandomValidSquareToStart();
                    int startX = startSquare.x;
                    int startY = startSquare.y;

                    gridValues[startX, startY] = newIndex;

                    int currentX = startX, currentY = startY;
                    int traversalCount = 0;
                    // 5 stands for 'no previous direction', so the first step of each walk is
                    // fully random.
                    int previousDirection = 5;
                    bool deadEnd = false;
                    while (!deadEnd && CheckIfAnyAvailableMoves(currentX, currentY))
                    {
                        // Once a direction is set, each step keeps it with probability 8 in 10,
                        // giving long straight runs; otherwise the fresh random choice stands and
                        // the streak is forgotten. A step into a wall or a taken cell is not
                        // taken, and the loop draws again while any neighbour is free.
                        int choice = UnityEngine.Random.Range(0, 4);

                        if (previousDirection < 5)
                        {
                            int test = UnityEngine.Random.Range(0, 10);
                            if (test < 8)
                            {
                                choice = previousDirection;
                            }
                            else
                            {
                                previousDirection = 5;
                            }
                        }
                        // 0 = left
                        // 1 = right
                        // 2 = down
                        // 3 = up
                        Vector2Int newPosition = new Vector2Int(-1, -1);
                        if (choice == 0)
                        {
                            newPosition = new Vector2Int(currentX - 1, currentY);
                        }
                        else if (choice == 1)
                        {
                            newPosition = new Vector2Int(currentX + 1, currentY);
                        }
                        else if (choice == 2)
                        {
                            newPosition = new Vector2Int(currentX, currentY - 1);
                        }
                        else if (choice == 3)
                        {
                            newPosition = new Vector2Int(currentX, currentY + 1);
                        }


                        // After more than 7 steps, a proposed step that would bring the walk
                        // closer to its start in Manhattan distance ends the walk, even if that
                        // step is blocked. Example: start (0,0), current (3,2) at distance 5; a
                        // step left to (2,2) has distance 4 and stops the walk.
                        if (traversalCount > 7 && Mathf.Abs(startX - newPosition.x) + Mathf.Abs(startY - newPosition.y) < (Mathf.Abs(startX - currentX) + Mathf.Abs(startY - currentY)))
                        {
                            deadEnd = true;
                        }
                        else if (ValidateAndCheckGridAvailability(newPosition.x, newPosition.y))
                        {
                            // The step is taken only into an in-bounds empty cell, which is then
                            // claimed for this walk's index.
                            currentX = newPosition.x;
                            currentY = newPosition.y;
                            traversalCount += 1;
                            gridValues[currentX, currentY] = newIndex;
                            previousDirection = choice;
                        }
                    }


                    // A walk of fewer than 2 steps, or whose ends are less than 2 apart, would
                    // leave adjacent or coincident endpoints; it fails the whole attempt, and its
                    // cells stay claimed until the wipe below.
                    if (traversalCount < 2 || (Mathf.Abs(startX - currentX) + Mathf.Abs(startY - currentY)) < 2)
                    {
                        failedToGenerate = true;
                        // Since this one failed so hard that we don't even have any nodes.
                        // We simply want to break out of the while loop and try again.
                        if (traversalCount == 0)
                        {
                            break;
                        }

                    }
                    else
                    {
                        // Only successful walks record their ends; the cells between them are
                        // known only to gridValues.
                        nodeHolder[startX, startY] = newIndex;
                        nodeHolder[currentX, currentY] = newIndex;
                    }
                }

                // If the grid is broken, we need to wipe the old grid
                if (GridIsBroken(nodeHolder) || failedToGenerate || (indexValue+1 >= maxNumberOfNodes && !GridIsValid()))
                {
                    // A stranded cell, a failed walk, or running out of indices with cells still
                    // empty discards the attempt: both grids are zeroed and numbering restarts at
                    // 1. Calling GridIsBroken in that condition can again extend endpoints into
                    // stranded cells first.
                    for (int i = 0; i < gridSize; i++)
                    {
                        for (int j = 0; j < gridSize; j++)
                        {
                            nodeHolder[j, i] = 0;
                        }
                    }
                    ClearGrid();

                    indexValue = 0;
                }
                else if (GridIsValid())
                {
                    // Accepted only once every cell is claimed.
                    choseGrid = true;
                }

            }

            // From here the board holds only endpoints; all walk cells return to empty for the
            // player to fill.
            gridValues = nodeHolder;

            pathOrigins = new Vector2Int[indexValue + 1];
            for (int i = 0; i < pathOrigins.Length; i++)
            {
                pathOrigins[i] = new Vector2Int(-1, -1);
            }

            // For each index, a cell met while slot 0 is still (-1, -1) fills slot 0, and a later
            // one fills slot 1; both are painted opaque and flagged as endpoints on their square
            // component.
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    if (gridValues[i, j] > 0)
                    {
                        if (nodeLocations[gridValues[i, j], 0] == new Vector2Int(-1, -1))
                        {
                            Color col = gridColours[gridValues[i, j]];
                            col = new Color(col.r, col.g, col.b, 1.0f);
                            gridObjects[i, j].GetComponent<square>().SetColour(col);
                            gridObjects[i, j].GetComponent<square>().SetColourIndex(gridValues[i, j]);
                            gridObjects[i, j].GetComponent<square>().SetAsNode(true);
                            nodeLocations[gridValues[i, j], 0] = new Vector2Int(i, j);
                        }
                        else
                        {
                            Color col = gridColours[gridValues[i, j]];
                            col = new Color(col.r, col.g, col.b, 1.0f);
                            gridObjects[i, j].GetComponent<square>().SetColour(col);
                            gridObjects[i, j].GetComponent<square>().SetColourIndex(gridValues[i, j]);
                            gridObjects[i, j].GetComponent<square>().SetAsNode(true);
                            nodeLocations[gridValues[i, j], 1] = new Vector2Int(i, j);
                        }
                    }


                }
            }

            // Paints the indicator quads; empty cells get the transparent colour 0.
            SetGridColours();

            if (uiAnimations.GetCurrentAnimatorStateInfo(0).IsName("WhiteScreen"))
            {
                uiAnimations.Play("GameOver");
            }

            // Re-enables drag input in Update.
            generatingGrid = false;
            yield break;
        }

        /// <summary>
        /// Reports whether any claimed cell has more than two orthogonal neighbours of its own
        /// index, counting only neighbours inside the grid. Example: a cell with matching cells to
        /// the left, right and above counts 3, so the method returns true.
        /// </summary>
        bool AnyNodeHasMoreThan2SameLinks()
        {
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    if (gridValues[i, j] > 0)
                    {
                        int sum = 0;

                        if (i > 0 && gridValues[i - 1, j] == gridValues[i, j])
                        {
                            sum += 1;
                        }

                        if (j > 0 && gridValues[i, j - 1] == gridValues[i, j])
                        {
                            sum += 1;
                        }

                        if (i < gridSize - 1 && gridValues[i + 1, j] == gridValues[i, j])
                        {
                            sum += 1;
                        }

                        if (j < gridSize - 1 && gridValues[i, j + 1] == gridValues[i, j])
                        {
                            sum += 1;
                        }

                        if (sum > 2)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the board. The old one is cleared and destroyed while gridSize still matches
        /// its arrays; then the size is picked from the solved count (under 10 gives 5, under 20
        /// gives 6, else 7) unless size overrides it; then the new board is allocated, built and
        /// populated in that order.
        /// </summary>
        private void NewGrid(int size = -1)
        {
            int n = puzzlesSolved.GetDecryptedInt;

            if (gridSize > 0)
            {
                ClearGrid();
                DestroyGrid();
            }

            if (n < 10)
                gridSize = 5;
            else if (n < 20)
                gridSize = 6;
            else gridSize = 7;

            if (size > 0)
            {
                gridSize = size;
            }

            // E.g. 7 cells give about 1.21 units per cell.
            sizeMultiplier = 8.5f / gridSize;

            showAlmost = true;

            SetupVariables();
            GenerateGrid();
            StartCoroutine(PopulateGrid());
        }

        /// <summary>
        /// Clears the Grid: Sets all variables to 0
        /// </summary>
        private void ClearGrid()
        {
            // Only colour indices are zeroed; links, saved breaks and endpoint locations keep
            // their values.
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    gridValues[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Finds a random valid square to start a path
        /// A valid square is completely devoid of a colour, isn't
        /// an endpoint or path node, and has at least one available
        /// movement option.
        /// </summary>
        /// <returns></returns>
        private Vector2Int FindRandomValidSquareToStart()
        {
            // Samples up to 11 random cells (one draw plus 10 retries) for an empty cell with a
            // free neighbour. A hit on the last retry still fails the tryCount < 10 test and falls
            // through to the scan, which returns the first qualifying cell by x then y; if none
            // qualifies, (0, 0) is returned.
            int tryCount = 0;
            int x = UnityEngine.Random.Range(0, gridSize);
            int y = UnityEngine.Random.Range(0, gridSize);



            while ((gridValues[x, y] != 0 || !CheckIfAnyAvailableMoves(x, y)) && tryCount < 10)
            {
                x = UnityEngine.Random.Range(0, gridSize);
                y = UnityEngine.Random.Range(0, gridSize);
                tryCount += 1;
            }

            if (tryCount < 10)
            {
                return new Vector2Int(x, y);
            }
            else
            {
                for (int i = 0; i < gridSize; i++)
                {
                    for (int j = 0; j < gridSize; j++)
                    {
                        if (gridValues[i, j] == 0 && CheckIfAnyAvailableMoves(i, j))
                        {
                            return new Vector2Int(i, j);
                        }
                    }
                }
            }

            return new Vector2Int(0, 0);
        }

        /// <summary>
        /// Checks if the grid is "Valid"
        /// A valid grid is one in which all squares are completely coloured, or set as part of a path.
        /// This will mean ALL squares have been "claimed".
        /// </summary>
        /// <returns></returns>
        private bool GridIsValid()
        {
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    if (gridValues[i, j] == 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the grid is "Broken"
        /// A broken grid is one in which at least one square is not ocmpletely coloured, and has no available nodes to backtrace to make a path.
        /// This requires total recalculation.
        /// </summary>
        /// <returns></returns>
        private bool GridIsBroken(int[,] nodeHolder)
        {
            // Besides testing, repairs what it can: an empty cell with no empty neighbour takes
            // over the endpoint of an adjacent path, checked right, left, up and down in that
            // order. That path grows by one cell, and its old end becomes an ordinary path cell.
            // Only a stranded cell with no endpoint beside it makes the board broken. It writes to
            // both nodeHolder and gridValues.
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    if (gridValues[i, j] == 0 && !CheckIfAnyAvailableMoves(i, j))
                    {
                        if (i + 1 < gridSize && nodeHolder[i + 1, j] > 0)
                        {
                            nodeHolder[i, j] = nodeHolder[i + 1, j];
                            nodeHolder[i + 1, j] = 0;
                            gridValues[i, j] = nodeHolder[i, j];
                        }
                        else if (i > 0 && nodeHolder[i - 1, j] > 0)
                        {
                            nodeHolder[i, j] = nodeHolder[i - 1, j];
                            nodeHolder[i - 1, j] = 0;
                            gridValues[i, j] = nodeHolder[i, j];
                        }
                        else if (j + 1 < gridSize && nodeHolder[i, j + 1] > 0)
                        {
                            nodeHolder[i, j] = nodeHolder[i, j + 1];
                            nodeHolder[i, j + 1] = 0;
                            gridValues[i, j] = nodeHolder[i, j];
                        }
                        else if (j > 0 && nodeHolder[i, j - 1] > 0)
                        {
                            nodeHolder[i, j] = nodeHolder[i, j - 1];
                            nodeHolder[i, j - 1] = 0;
                            gridValues[i, j] = nodeHolder[i, j];
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Returns if there's at least one available move from the current location
        /// </summary>
        /// <param name="x">Current X-coordinate</param>
        /// <param name="y">Current Y-coordinate</param>
        /// <returns>Boolean</returns>
        private bool CheckIfAnyAvailableMoves(int x, int y)
        {
            if (ValidateAndCheckGridAvailability(x + 1, y) ||
                ValidateAndCheckGridAvailability(x - 1, y) ||
                ValidateAndCheckGridAvailability(x, y + 1) ||
                ValidateAndCheckGridAvailability(x, y - 1))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Checks if the coordinate is 1) in the grid and 2) isn't taken
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool ValidateAndCheckGridAvailability(int x, int y)
        {

            // Bounds are tested first so the array read below never leaves the grid; an off-grid
            // position counts as unavailable.
            if (x < 0 || x >= gridSize || y < 0 || y >= gridSize)
            {
                return false;
            }

            return gridValues[x, y] == 0;
        }

        /// <summary>
        /// Colours both cells of a new link with the path colour at full opacity, stores the colour
        /// index on each square and turns on the facing connectors between them.
        /// </summary>
        private GameObject DrawLineSegment(Vector2Int s, Vector2Int e, Color col, float offset, int colorIndex)
        {
            col = new Color(col.r, col.g, col.b, 1.0f);

            gridObjects[s.x, s.y].GetComponent<square>().SetColour(col);
            gridObjects[s.x, s.y].GetComponent<square>().SetColourIndex(colorIndex);
            gridObjects[e.x, e.y].GetComponent<square>().SetColour(col);
            gridObjects[e.x, e.y].GetComponent<square>().SetColourIndex(colorIndex);

            // Bool setActive = true means to set it, and it's connected
            // False means it's disconnected
            TranslateConnection(s, e, true);
            return null;
        }

        /// <summary>
        /// Applies one drag step for colour newIndex from fromPos to the adjacent toPos. A step
        /// onto another colour's endpoint is refused, and a step out of one of this colour's
        /// endpoints first wipes the colour's path. A step onto another colour's path cuts that
        /// path just before toPos. A step back onto this colour's own continuing path cuts its own
        /// tail instead of linking. Otherwise toPos joins the chain.
        /// </summary>
        private void UpdatePaths(Vector2Int fromPos, Vector2Int toPos, int newIndex)
        {
            if (fromPos == toPos)
            {
                return;
            }

            // Rows are scanned from 0, whose endpoints stay (-1, -1) and so never match a real
            // cell.
            for (int i = 0; i < nodeLocations.GetLength(0); i++)
            {
                if (nodeLocations[i, 0] == toPos || nodeLocations[i, 1] == toPos)
                {
                    if (i != newIndex)
                    {
                        return;
                    }
                }
            }

            // Whenever the step leaves one of this colour's endpoints, the chains from both
            // endpoints are cleared first, so the new path starts clean.
            for (int i = 0; i < 2; i++)
            {
                if (nodeLocations[newIndex, i] == fromPos)
                {
                    ClearPathsFromPosition(nodeLocations[newIndex, 0], false);
                    ClearPathsFromPosition(nodeLocations[newIndex, 1], false);
                }
            }

            bool hitNextNode = false;

            // toPos holds another colour or is empty. For a colour, each of its endpoint chains is
            // walked to the link that enters toPos, and the chain is cut there with
            // saveLineBreaks, so the tail from toPos on is emptied but remembered. For an empty
            // cell the row-0 endpoints are (-1, -1) and no walk runs.
            if (gridValues[toPos.x, toPos.y] != newIndex)
            {
                for (int i = 0; i < 2; i++)
                {
                    int nextX = nodeLocations[gridValues[toPos.x, toPos.y], i].x;
                    int nextY = nodeLocations[gridValues[toPos.x, toPos.y], i].y;



                    while (nextX != -1 && nextY != -1 && nextLineSegments[nextX, nextY] != new Vector2Int(-1, -1))
                    {
                        int nextXTemp = nextLineSegments[nextX, nextY].x;
                        int nextYTemp = nextLineSegments[nextX, nextY].y;

                        if (nextLineSegments[nextX, nextY].x == toPos.x && nextLineSegments[nextX, nextY].y == toPos.y)
                        {
                            ClearPathsFromPosition(new Vector2Int(nextX, nextY), true);

                            break;
                        }
                        else
                        {
                            nextX = nextXTemp;
                            nextY = nextYTemp;
                        }
                    }
                }
            }
            else if (nextLineSegments[toPos.x, toPos.y] != new Vector2Int(-1, -1) && gridValues[toPos.x, toPos.y] == newIndex)
            {

                // Stepping back onto a cell of the dragged path that still links onward removes
                // everything after it, so backing up undoes links. The tip moves to toPos, and
                // cuts freed by the removed cells regrow. Example: chain A→B→C with tip C;
                // stepping from C to B clears C and leaves A→B.
                ClearPathsFromPosition(toPos);
                hitNextNode = true;

                UpdateActiveNodeLocation(toPos);
                ReplenishLineBreaks();
            }


            // Normal extension: toPos takes the colour, the link fromPos→toPos is added and the
            // tip moves to the chain's end. This branch also joins the partner endpoint, which
            // carries this colour but has no outgoing link.
            if (!hitNextNode)
            {
                gridValues[toPos.x, toPos.y] = newIndex;
                lineSegments[toPos.x, toPos.y] = DrawLineSegment(toPos, fromPos, gridColours[newIndex], -1.0f, newIndex);
                nextLineSegments[fromPos.x, fromPos.y] = toPos;
                UpdateActiveNodeLocation(toPos);
            }
        }

        /// <summary>
        /// Regrows paths cut by the current drag once their cells are free again. For each endpoint
        /// of each colour other than the dragged one, it follows the chain to its end. If a break
        /// was saved there, it relinks cell by cell while the next saved cell is empty or is the
        /// colour's other endpoint. It stops at the first cell still taken. Example: blue ran
        /// P→Q→R, the drag cut it at Q and then left Q; blue regrows P→Q, and on to R if R is free.
        /// </summary>
        private void ReplenishLineBreaks()
        {

            // Colours 0 to maxNumberOfNodes - 1 are visited; unused colours have (-1, -1)
            // endpoints, and the checks below skip them.
            for (int i = 0; i < maxNumberOfNodes; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    Vector2Int currentLoc = nodeLocations[i, j];
                    Vector2Int currentLine = currentLoc;



                    while (currentLine.x != -1 && currentLine.y != -1 && nextLineSegments[currentLine.x, currentLine.y] != new Vector2Int(-1, -1))
                    {
                        currentLine = nextLineSegments[currentLine.x, currentLine.y];
                    }

                    if (currentLine.x != -1 && currentLine.y != -1 && lineBreaks[currentLine.x, currentLine.y] != new Vector2Int(-1, -1) && gridValues[currentLoc.x, currentLoc.y] != activeNodeIndex)
                    {
                        Vector2Int prevLoc = currentLine;
                        Vector2Int nextLoc = lineBreaks[currentLine.x, currentLine.y];


                        // nextLoc is read only after lineBreaks[prevLoc] is known to be set, so it
                        // is a real cell here. Each regrown link clears its saved break, so the
                        // same tail can't be regrown twice.
                        while (lineBreaks[prevLoc.x, prevLoc.y] != new Vector2Int(-1, -1) && gridValues[prevLoc.x, prevLoc.y] == gridValues[currentLoc.x, currentLoc.y] && (gridValues[nextLoc.x, nextLoc.y] == 0 || nextLoc == nodeLocations[i, (j + 1) % 2]))
                        {
                            gridValues[nextLoc.x, nextLoc.y] = gridValues[currentLoc.x, currentLoc.y];
                            lineSegments[nextLoc.x, nextLoc.y] = DrawLineSegment(nextLoc, prevLoc, gridColours[gridValues[currentLoc.x, currentLoc.y]], -1.0f, gridValues[currentLoc.x, currentLoc.y]);
                            nextLineSegments[prevLoc.x, prevLoc.y] = nextLoc;
                            lineBreaks[prevLoc.x, prevLoc.y] = new Vector2Int(-1, -1);
                            prevLoc = nextLoc;
                            nextLoc = lineBreaks[prevLoc.x, prevLoc.y];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the line breaks completely.
        /// </summary>
        private void ClearLineBreaks()
        {
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    lineBreaks[i, j] = new Vector2Int(-1, -1);
                }
            }
        }


        /// <summary>
        /// Updates the active node location to the end of the chain.
        /// </summary>
        /// <param name="toPos">The new positional information</param>
        private void UpdateActiveNodeLocation(Vector2Int toPos)
        {
            // Follows links from toPos to the end of its chain; after a plain step that is toPos
            // itself, and after a path search it is the searched target.
            activeNodeLocation = toPos;
            while (nextLineSegments[activeNodeLocation.x, activeNodeLocation.y] != new Vector2Int(-1, -1))
            {
                activeNodeLocation = nextLineSegments[activeNodeLocation.x, activeNodeLocation.y];
            }
        }

        /// <summary>
        /// Sets where lines need to connect or not.
        /// pos1 *must* be the node passed INTO, and pos2 *must* be the one passed from.
        /// </summary>
        /// <param name="pos1"></param>
        /// <param name="pos2"></param>
        private void TranslateConnection(Vector2Int pos1, Vector2Int pos2, bool setActive)
        {
            if (pos1 == new Vector2Int(-1, -1) || pos2 == new Vector2Int(-1, -1))
            {
                return;
            }

            // Coordinates are [x, y] with x rightward and y upward, as laid out in GenerateGrid.
            // When pos1 is left of pos2, pos2 shows its left connector and pos1 its right one; the
            // other three cases mirror this, and identical cells set nothing.
            if (pos1.x < pos2.x)
            {
                gridObjects[pos2.x, pos2.y].GetComponent<square>().SetLeftConnection(setActive);
                gridObjects[pos1.x, pos1.y].GetComponent<square>().SetRightConnection(setActive);
            }
            else if (pos1.x > pos2.x)
            {
                gridObjects[pos2.x, pos2.y].GetComponent<square>().SetRightConnection(setActive);
                gridObjects[pos1.x, pos1.y].GetComponent<square>().SetLeftConnection(setActive);

            }
            else if (pos1.y > pos2.y)
            {
                gridObjects[pos2.x, pos2.y].GetComponent<square>().SetTopConnection(setActive);
                gridObjects[pos1.x, pos1.y].GetComponent<square>().SetBottomConnection(setActive);

            }
            else if (pos1.y < pos2.y)
            {
                gridObjects[pos2.x, pos2.y].GetComponent<square>().SetBottomConnection(setActive);
                gridObjects[pos1.x, pos1.y].GetComponent<square>().SetTopConnection(setActive);

            }
        }


        /// <summary>
        /// This recursively goes through all the nodes of a line until it reaches the end,
        /// in which it then "clears" all the cells back to the origin, or if saveLineBreaks is set,
        /// then it will save anything from the origin that went past the current cell, and
        /// record it in the lineBreaks index for possible replenishment later
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="saveLineBreaks"></param>
        private void ClearPathsFromPosition(Vector2Int pos, bool saveLineBreaks = false)
        {
            // Keeps the cell at pos and removes everything after it in its chain, recursing once
            // per removed link, so the depth is the length of the removed tail.
            if (pos.x == -1 || pos.y == -1)
            {
                return;
            }

            Vector2Int nextLoc = nextLineSegments[pos.x, pos.y];

            TranslateConnection(pos, nextLoc, false);

            // When saving, every removed link along the tail is stored, not just the first, so
            // ReplenishLineBreaks can walk the whole former tail.
            if (saveLineBreaks && nextLoc != new Vector2Int(-1, -1))
            {
                lineBreaks[pos.x, pos.y] = nextLoc;
            }

            nextLineSegments[pos.x, pos.y] = new Vector2Int(-1, -1);

            if (nextLoc != new Vector2Int(-1, -1))
            {
                // Removed cells go back to empty unless they are an endpoint of their own colour,
                // so endpoint cells keep their index.
                if (nodeLocations[gridValues[nextLoc.x, nextLoc.y], 0] != new Vector2Int(nextLoc.x, nextLoc.y) && nodeLocations[gridValues[nextLoc.x, nextLoc.y], 1] != new Vector2Int(nextLoc.x, nextLoc.y))
                {
                    gridValues[nextLoc.x, nextLoc.y] = 0;
                }

                if (lineSegments[nextLoc.x, nextLoc.y] != null)
                {
                    Destroy(lineSegments[nextLoc.x, nextLoc.y]);
                }

                ClearPathsFromPosition(nextLoc, saveLineBreaks);
            }
        }


        /// <summary>
        /// Clears all paths in the board, destroys all Linerenderers, and resets nodes to
        /// their origin positions.
        /// </summary>
        private void ClearAllPaths()
        {
            // Clearing from both endpoints covers a chain whichever end it starts from, and the
            // endpoints themselves keep their colour.
            for (int i = 0; i < maxNumberOfNodes; i++)
            {
                if (nodeLocations[i, 0] != new Vector2Int(-1, -1))
                {
                    ClearPathsFromPosition(nodeLocations[i, 0]);
                }

                if (nodeLocations[i, 1] != new Vector2Int(-1, -1))
                {
                    ClearPathsFromPosition(nodeLocations[i, 1]);
                }

            }
        }

        /// <summary>
        /// Tries to reach the target position via backtracing; aka undoing the work it did and trying again
        /// </summary>
        /// <param name="fromPos">The current position</param>
        /// <param name="toPos">The target destination</param>
        /// <param name="newIndex">The index belonging to the node</param>
        /// <returns></returns>
        private bool TryToMakeItWork(Vector2Int fromPos, Vector2Int toPos, int newIndex)
        {
            // Finds a route when the drag skipped cells, for example during a fast swipe. It is a
            // depth-first search through empty cells that only ever steps toward toPos, trying
            // left, right, down and up in that order. Example: from (1,1) to (3,2) it tries (2,1),
            // (3,1), (3,2). Entering a cell requires it to be empty, so the search succeeds only
            // when toPos itself is empty.
            if (fromPos == toPos)
            {
                return true;
            }

            // Fails at once when toPos is another colour's endpoint; row 0 is skipped here.
            for (int i = 1; i < nodeLocations.GetLength(0); i++)
            {
                if (nodeLocations[i, 0] == toPos || nodeLocations[i, 1] == toPos)
                {
                    if (i != newIndex)
                    {
                        return false;
                    }
                }
            }

            // UpdatePaths runs after the recursive call returns, so links are laid target first:
            // (3,1)→(3,2), then (2,1)→(3,1), then (1,1)→(2,1). That last call leaves the tip at
            // the target.
            if (ValidateAndCheckGridAvailability(fromPos.x - 1, fromPos.y) && toPos.x < fromPos.x && TryToMakeItWork(new Vector2Int(fromPos.x - 1, fromPos.y), toPos, newIndex))
            {
                UpdatePaths(fromPos, new Vector2Int(fromPos.x - 1, fromPos.y), newIndex);
                return true;
            }
            else if (ValidateAndCheckGridAvailability(fromPos.x + 1, fromPos.y) && toPos.x > fromPos.x && TryToMakeItWork(new Vector2Int(fromPos.x + 1, fromPos.y), toPos, newIndex))
            {
                UpdatePaths(fromPos, new Vector2Int(fromPos.x + 1, fromPos.y), newIndex);
                return true;

            }
            else if (ValidateAndCheckGridAvailability(fromPos.x, fromPos.y - 1) && toPos.y < fromPos.y && TryToMakeItWork(new Vector2Int(fromPos.x, fromPos.y - 1), toPos, newIndex))
            {
                UpdatePaths(fromPos, new Vector2Int(fromPos.x, fromPos.y - 1), newIndex);
                return true;
            }
            else if (ValidateAndCheckGridAvailability(fromPos.x, fromPos.y + 1) && toPos.y > fromPos.y && TryToMakeItWork(new Vector2Int(fromPos.x, fromPos.y + 1), toPos, newIndex))
            {
                UpdatePaths(fromPos, new Vector2Int(fromPos.x, fromPos.y + 1), newIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the grid colours (UI stuff)
        /// </summary>
        private void SetGridColours()
        {
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    gridIndicatorMats[i, j].color = new Color(gridColours[gridValues[i, j]].r, gridColours[gridValues[i, j]].g, gridColours[gridValues[i, j]].b, gridColours[gridValues[i, j]].a);
                }
            }
        }

        /// <summary>
        /// Checks to see if there is a win
        /// </summary>
        /// <returns></returns>
        private bool CheckForWin()
        {
            // The board counts as won only when every colour present has a chain from one endpoint
            // ending on the other, and no cell is empty.
            bool checkVal = true;

            for (int i = 0; i < maxNumberOfNodes; i++)
            {
                if (nodeLocations[i, 0] != new Vector2Int(-1, -1))
                {
                    // The chain may start from either endpoint: slot 0 is tried first, and slot 1
                    // if slot 0 has no outgoing link, with the goal then being the other slot.
                    Vector2Int initialCell = nextLineSegments[nodeLocations[i, 0].x, nodeLocations[i, 0].y];
                    Vector2Int goal = nodeLocations[i, 1];

                    if (initialCell == new Vector2Int(-1, -1))
                    {
                        initialCell = nextLineSegments[nodeLocations[i, 1].x, nodeLocations[i, 1].y];
                        goal = nodeLocations[i, 0];
                    }

                    {
                        // If the initial cell doesn't have a point,
                        // the path is broken.

                        if (initialCell == new Vector2Int(-1, -1))
                        {
                            checkVal = false;
                            continue;
                        }

                        while (nextLineSegments[initialCell.x, initialCell.y] != new Vector2Int(-1, -1))
                        {
                            initialCell = nextLineSegments[initialCell.x, initialCell.y];
                        }

                        if (initialCell != goal)
                        {
                            checkVal = false;
                        }
                    }
                }
            }

            // All pairs are joined but cells are still empty: the 'almost done' hint plays the
            // first time this happens on a board, and the check still fails.
            if (!GridIsValid() && checkVal)
            {
                if (showAlmost)
                {
                    showAlmost = false;
                    almostAnim.Play("Show");
                    // Show the animation to say these are all of the elements
                }
                checkVal = false;
            }

            return checkVal;
        }

        /// <summary>
        /// Starts a playable run: leaves the main menu, switches music if needed, zeroes the solved
        /// count, builds the board and unpauses with a full timer.
        /// </summary>
        public void RestartGame()
        {
            GamePlayTracker.Instance.StartTrackinNewGame();

            _onMainMenu = false;

            if (!AudioManager.IsPlaying("KC GamePlay BGM Loop", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("KC GamePlay BGM Loop", SoundType.MUSIC, 0.5f);
            }

            
            puzzlesSolved.EncryptedVariable = "0";

            generatingGrid = true;
            // A tutorial run uses the hand-built 3x3 board from PopulateGrid; otherwise the run
            // starts at 5x5 regardless of NewGrid's count rule.
            if (SceneManager.Instance.CheckTutorial())
            {
                NewGrid(3);
            }
            else
            {
                NewGrid(5);
            }

            currentPuzzleTime = 0.0f;
            lost = false;
            paused = false;
        }

        /// <summary>
        /// Handles the Clear, Skip and Help buttons by the clicked object's name; any other name
        /// only plays the click sound. Buttons do nothing during the tutorial or challenge, after
        /// time runs out, or while paused.
        /// </summary>
        public void ClickedButton(GameObject buttonClicked)
        {
            if (SceneManager.Instance.CheckTutorial() || SceneManager.Instance.isShowChallenge)
            {
                return;
            }

            if (lost || paused)
            {
                return;
            }
            AudioManager.Play("Audio/SFX/Shell/dash click forward sfx", SoundType.SFX, 1.0f);
            if (buttonClicked.name == "Clear")
            {
                ClearAllPaths();
                SetGridColours();
            }
            else if (buttonClicked.name == "Skip")
            {
                uiAnimations.Play("SkippedPuzzle");
                // Skipping costs 5 seconds of the run.
                currentPuzzleTime += 5.0f;
                StartCoroutine(SkippedGridAnim());

            }
            else if (buttonClicked.name == "Help")
            {
                // While this object is active, Update returns before handling input.
                titleObj.SetActive(true);
            }
        }

        /// <summary>
        /// Finishes a timed-out run: flags the game over, waits half a second, and queues one
        /// ticket per whole unit of the solved count times the score factor. It then records the
        /// score and hands off to the scene's game-over flow. Example: 7 boards at a factor of 0.5
        /// give floor(3.5) = 3 tickets.
        /// </summary>
        private IEnumerator End()
        {
            // Wait a little for the animation to finish (including the static and shit)
            SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(0.5f);
            int scoreTicketAmount = (int)Mathf.Floor(puzzlesSolved.GetDecryptedInt*ScoreManager.Instance.ScoreEventFactor);

            if (scoreTicketAmount > 0)
            {
                for (int i = 0; i < scoreTicketAmount; i++)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-SolveAnyPuzzle", puzzlesSolved.GetDecryptedInt, 
                        GamePlayTracker.Instance.GamePlayID, 
                        GamePlayTracker.Instance.GamePlayTime, 
                        GamePlayTracker.Instance.CharacterID
                        ,false, false);
                }

            }
            GamePlayTracker.Instance.GameScore = puzzlesSolved.GetDecryptedInt;
            SceneManager.Instance.GameOver(puzzlesSolved, "PipeStripes-SolveAnyPuzzle");
            
        }

        /// <summary>
        /// Callback for the end of the game-over sound, switching to the menu loop.
        /// </summary>
        public void PlayMenuBGM()
        {
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            AudioManager.PlayLoop("KC Splash-Score BGM Loop 2", SoundType.MUSIC, 0.5f);
        }

        /// <summary>
        /// Holds input off, then checks once per frame until the UI animator leaves the skip
        /// animation, and only then builds the next board, sized from the solved count.
        /// </summary>
        private IEnumerator SkippedGridAnim()
        {
            generatingGrid = true;

            uiAnimations.Play("SkippedPuzzle");
            while (true)
            {
                yield return null;
                AnimatorStateInfo info = uiAnimations.GetCurrentAnimatorStateInfo(0);
                if (!info.IsName("SkippedPuzzle")) break;
            }

            NewGrid();
        }

        /// <summary>
        /// Same wait as SkippedGridAnim, used after a solved board, for the screen-on animation.
        /// </summary>
        private IEnumerator NewGridAnim()
        {
            generatingGrid = true;

            uiAnimations.Play("TurnScreenOn");
            while (true)
            {
                yield return null;
                AnimatorStateInfo info = uiAnimations.GetCurrentAnimatorStateInfo(0);
                if (!info.IsName("TurnScreenOn")) break;
            }

            NewGrid();
        }

        /// <summary>
        /// Callback for the end of the first connect sound: if the button is still held, the drag
        /// loop starts; otherwise sound effects stop unless the success sound is playing.
        /// </summary>
        void PlayDragLoop()
        {
            if (Input.GetMouseButton(0))
            {
                AudioManager.PlayLoop("KC Connect Dots FX Loop (Layer 2)", SoundType.SFX, 1.0f);
            }
            else
            {
                if (!AudioManager.IsPlaying("KC Connect success FX", SoundType.SFX))
                {
                    AudioManager.StopSoundOfType(SoundType.SFX);
                }
            }
        }

        /// <summary>
        /// Plays bursts along every link of a finished path and at both of its endpoints; the walk
        /// starts from whichever endpoint heads the chain.
        /// </summary>
        private void DrawLineParticles(int index)
        {
            // Get our start point (we can cheat)
            Vector2Int currentNode = nodeLocations[index, 0];
            Vector2Int nextLocation = nextLineSegments[currentNode.x, currentNode.y];

            if (nextLocation == new Vector2Int(-1, -1))
            {
                currentNode = nodeLocations[index, 1];
                nextLocation = nextLineSegments[currentNode.x, currentNode.y];
            }

            // Loop 
            while (nextLocation != new Vector2Int(-1, -1))
            {
                // Five bursts per link at t = 0, 0.25, 0.5, 0.75 and 1 between the two cell
                // centres, so a cell shared by two links gets a burst from each.
                for (int i = 0; i < 5; i++)
                {
                    Vector3 point = Vector3.Lerp(gridObjects[currentNode.x, currentNode.y].transform.position, gridObjects[nextLocation.x, nextLocation.y].transform.position, i / 4.0f);
                    lineParticlePool[lineParticleIndex].transform.position = point;
                    // Same x means a vertical link, so the burst is turned 90 degrees about the
                    // view axis.
                    if (currentNode.x == nextLocation.x)
                    {
                        lineParticlePool[lineParticleIndex].transform.rotation = Quaternion.Euler(Vector3.forward * 90);
                    }
                    else
                    {
                        lineParticlePool[lineParticleIndex].transform.rotation = Quaternion.identity;
                    }

                    // It might still be playing when pressed, so restart it.
                    if (lineParticlePool[lineParticleIndex].isPlaying)
                    {
                        lineParticlePool[lineParticleIndex].Stop();
                    }
                    lineParticlePool[lineParticleIndex].Play();
                    lineParticleIndex = (lineParticleIndex + 1) % lineParticlePool.Length;
                }

                currentNode = nextLocation;
                nextLocation = nextLineSegments[nextLocation.x, nextLocation.y];

            }

            // One burst on each endpoint from the node pool.
            for (int i = 0; i < 2; i++)
            {
                nodeParticlePool[nodeParticleIndex].transform.position = gridObjects[nodeLocations[index, i].x, nodeLocations[index, i].y].transform.position;
                if (nodeParticlePool[nodeParticleIndex].isPlaying)
                {
                    nodeParticlePool[nodeParticleIndex].Stop();
                }
                nodeParticlePool[nodeParticleIndex].Play();
                nodeParticleIndex = (nodeParticleIndex + 1) % nodeParticlePool.Length;
            }
        }

        /// <summary>
        /// World position of the last cell touched during a drag; Update projects it to the screen
        /// to place the solved-board ticket.
        /// </summary>
        private Vector3 lastPosition = Vector3.zero;

        // Update is called once per frame
        void Update()
        {
            // In the main menu
            if (_onMainMenu)
            {
                // On the menu a new random board replaces the old one after each full second,
                // rebuilding the cells without changing gridSize.
                _lastSwitch += Time.deltaTime;
                if (_lastSwitch > 1.0f)
                {
                    _lastSwitch = 0.0f;
                    GenerateGrid();
                    StartCoroutine(PopulateGrid());
                }
            }

            // While paused, only the tutorial can resume play. Steps 0 and 1 resume as soon as the
            // tutorial reports ready. Later steps need a fresh press, which finishes the step and
            // restarts the timer, and that frame still ends here. Outside the tutorial nothing
            // more runs.
            if (paused)
            {
                if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
                {
                    if (SceneManager.Instance.tutorialStep == 0)
                    {
                        paused = false;
                    }
                    else if (SceneManager.Instance.tutorialStep == 1)
                    {
                        paused = false;
                    }
                    else
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            SceneManager.Instance.FinishedStepTutorial(true);
                            currentPuzzleTime = 0.0f;
                            paused = false;
                        }
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            if (!paused)
            {
                // Tracked play time grows only on unpaused frames that reach this point.
                GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
            }

            if ((titleObj != null && titleObj.activeSelf) || paused)
            {
                return;
            }

            // Any press while the 'almost done' panel is visible hides it.
            if (almostAnim.GetCurrentAnimatorStateInfo(0).IsName("Visible") && Input.GetMouseButton(0))
            {

                almostAnim.Play("Hide");
            }


            // The countdown runs only in normal play; the tutorial and the challenge show a fixed
            // full minute.
            if (!SceneManager.Instance.CheckTutorial() && !SceneManager.Instance.isShowChallenge)
            {
                UpdateTime();
            }
            else
            {
                timeDisplay.text = "1:00";
            }

            scoreDisplay.text = "" + puzzlesSolved.GetDecryptedInt;

            if (lost)
            {

                return;
            }

            if (won)
            {
                // The ticket is placed at the screen position of the last cell touched, and its
                // name depends on the board size.
                Vector3 point = gameObject.GetComponent<Camera>().WorldToScreenPoint(lastPosition);

                if (gridSize == 10)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-Solved10X10", point, puzzlesSolved.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID,
                        GamePlayTracker.Instance.GamePlayTime,
                        GamePlayTracker.Instance.CharacterID, true);
                }
                else if (gridSize == 9)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-Solved9X9", point, puzzlesSolved.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID,
                        GamePlayTracker.Instance.GamePlayTime,
                        GamePlayTracker.Instance.CharacterID, true);
                }
                else if (gridSize == 8)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-Solved8X8", point, puzzlesSolved.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID,
                        GamePlayTracker.Instance.GamePlayTime,
                        GamePlayTracker.Instance.CharacterID, true);
                }
                else if (gridSize == 7)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-Solved7X7", point, puzzlesSolved.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID,
                        GamePlayTracker.Instance.GamePlayTime,
                        GamePlayTracker.Instance.CharacterID, true);
                }
                else if (gridSize == 6)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-Solved6X6", point, puzzlesSolved.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID,
                        GamePlayTracker.Instance.GamePlayTime,
                        GamePlayTracker.Instance.CharacterID, true);
                }
                else if (gridSize == 5)
                {
                    ScoreManager.Instance.QueueGameTickets("PipeStripes-Solved5X5", point, puzzlesSolved.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID,
                        GamePlayTracker.Instance.GamePlayTime,
                        GamePlayTracker.Instance.CharacterID, true);
                }
                
                // Do a cool animation and move onto the next grid!

                won = false;

                
                // Give back as many seconds as the grid size if you're not playing the challenge
                if (SceneManager.Instance.isShowChallenge)
                {
                    currentPuzzleTime = 0.0f;
                }
                else
                {
                    // Example: solving a 6x6 board with 40 seconds used leaves 34 used, so 26
                    // seconds remain instead of 20.
                    currentPuzzleTime -= (gridSize);
                }

                // The increment is done on the decrypted value and stored back as a string;
                // NewGridAnim then sizes the next board from the new count.
                puzzlesSolved.EncryptedVariable = "" + (puzzlesSolved.GetDecryptedInt+1);
                StartCoroutine(NewGridAnim());
            }

            // Drag input is handled only once a board is ready.
            if (!generatingGrid)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // On release the drag loop stops, unless the success sound is playing.
                    if (!AudioManager.IsPlaying("KC Connect success FX", SoundType.SFX))
                    {
                        AudioManager.StopSound("KC Connect Dots FX Loop (Layer 2)");
                    }
                }

                // No drag yet, so a press on a cell starts one through CheckClickableDot. Tutorial
                // step 0 accepts only the left column (x = 0) and step 1 only the other columns,
                // matching the two tutorial colours. Each cell is compared against the hit object,
                // so the grid is scanned every frame.
                if (Input.GetMouseButton(0) && activeNodeIndex == 0)
                {
                    RaycastHit hit;
                    Ray ray = gameObject.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (SceneManager.Instance.CheckTutorial())
                        {
                            if (SceneManager.Instance.tutorialStep == 0)
                            {
                                for (int i = 0; i < gridSize; i++)
                                {
                                    CheckClickableDot(hit.collider.gameObject, 0, i);
                                }
                            }
                            else if (SceneManager.Instance.tutorialStep == 1)
                            {
                                for (int i = 1; i < gridSize; i++)
                                {
                                    for (int j = 0; j < gridSize; j++)
                                    {
                                        CheckClickableDot(hit.collider.gameObject, i, j);
                                    }
                                }
                            }
                        }
                        else
                        {

                            for (int i = 0; i < gridSize; i++)
                            {
                                for (int j = 0; j < gridSize; j++)
                                {
                                    CheckClickableDot(hit.collider.gameObject, i, j);
                                }
                            }
                        }
                    }
                }
                else if (Input.GetMouseButton(0) && !connectionLock)
                {

                    // A drag is active and not locked: the hit cell goes to CheckClickableBoard,
                    // and the marker follows the ray in the path's colour. In the tutorial the
                    // marker follows only on the active colour's side of x = -1.45. On the 3x3
                    // board (2.83 units per cell) column 0 centres at -2.83 and column 1 at 0, so
                    // -1.45 is about halfway.
                    RaycastHit hit;
                    Ray ray = gameObject.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (SceneManager.Instance.CheckTutorial())
                        {
                            if (SceneManager.Instance.tutorialStep == 0)
                            {

                                for (int i = 0; i < gridSize; i++)
                                {
                                    CheckClickableBoard(hit.collider.gameObject, 0, i);
                                }

                                if (activeNodeIndex == 1)
                                {
                                    if (ray.origin.x < -1.45f)
                                    {
                                        var main = sphereMarker.main;
                                        main.startColor = new Color(gridColours[activeNodeIndex].r, gridColours[activeNodeIndex].g, gridColours[activeNodeIndex].b, 1.0f);
                                        sphereMarker.transform.position = new Vector3(ray.origin.x, ray.origin.y, sphereMarker.transform.position.z);
                                    }
                                }
                            }
                            else if (SceneManager.Instance.tutorialStep == 1)
                            {

                                for (int i = 1; i < gridSize; i++)
                                {
                                    for (int j = 0; j < gridSize; j++)
                                    {
                                        CheckClickableBoard(hit.collider.gameObject, i, j);
                                    }
                                }

                                if (activeNodeIndex == 2)
                                {
                                    if (ray.origin.x >= -1.45f)
                                    {
                                        var main = sphereMarker.main;
                                        main.startColor = new Color(gridColours[activeNodeIndex].r, gridColours[activeNodeIndex].g, gridColours[activeNodeIndex].b, 1.0f);
                                        sphereMarker.transform.position = new Vector3(ray.origin.x, ray.origin.y, sphereMarker.transform.position.z);
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < gridSize; i++)
                            {
                                for (int j = 0; j < gridSize; j++)
                                {
                                    CheckClickableBoard(hit.collider.gameObject, i, j);
                                }
                            }

                            var main = sphereMarker.main;
                            main.startColor = new Color(gridColours[activeNodeIndex].r, gridColours[activeNodeIndex].g, gridColours[activeNodeIndex].b, 1.0f);
                            sphereMarker.transform.position = new Vector3(ray.origin.x, ray.origin.y, sphereMarker.transform.position.z);
                        }
                    }
                }
                else if (Input.GetMouseButton(0))
                {
                    // Pressed but locked after a completed connection: the marker is hidden.
                    sphereMarker.transform.position = new Vector3(0, -20.0f, sphereMarker.transform.position.z);
                }
                else if (!Input.GetMouseButton(0))
                {
                    // On release after a drag, ClearDrag ends it. In the tutorial that happens
                    // only for the colour the step expects (step + 1). Releasing any other drag
                    // just drops the active colour and the lock, keeping saved breaks and skipping
                    // the win check.
                    if (activeNodeIndex > 0)
                    {
                        if (!SceneManager.Instance.CheckTutorial())
                        {
                            ClearDrag();
                        }
                        else
                        {
                            if (SceneManager.Instance.tutorialStep + 1 == activeNodeIndex)
                            {
                                ClearDrag();
                            }
                            else
                            {
                                activeNodeIndex = 0;
                                connectionLock = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag: saved cuts are discarded so cut paths stay cut, indicators are repainted
        /// from gridValues, the marker is hidden and the drag state reset. A full board with every
        /// pair joined sets won, which Update scores next frame.
        /// </summary>
        void ClearDrag()
        {
            ClearLineBreaks();
            SetGridColours();

            sphereMarker.transform.position = new Vector3(0, -20.0f, sphereMarker.transform.position.z);
            activeNodeIndex = 0;
            connectionLock = false;

            if (CheckForWin())
            {
                won = true;
                AudioManager.Play("KC Finish Level FX", SoundType.SFX, 0.7f);
            }
        }

        /// <summary>
        /// Starts a drag when the hit object is the cell at [a, b]. The touched cell's index
        /// becomes the active colour; an empty cell gives 0, so Update keeps waiting for a press on
        /// a coloured cell. Touching an endpoint wipes that colour's whole path. Touching a
        /// mid-path cell keeps the path up to that cell and removes the rest, so the drag continues
        /// from there.
        /// </summary>
        void CheckClickableDot(GameObject obj, int a, int b)
        {
            if (obj == gridObjects[a, b])
            {
                AudioManager.StopSound("KC Connect Dots FX Loop (Layer 2)");
                AudioManager.Play("KC Connect dots FX (Layer 1)", SoundType.SFX, 1.0f, new OnDonePlaying(PlayDragLoop));
                activeNodeLocation = new Vector2Int(a, b);
                starterNodeLocation = activeNodeLocation;
                activeNodeIndex = gridValues[a, b];
                if (nodeLocations[activeNodeIndex, 0] == activeNodeLocation || nodeLocations[activeNodeIndex, 1] == activeNodeLocation)
                {
                    ClearPathsFromPosition(nodeLocations[activeNodeIndex, 0]);
                    ClearPathsFromPosition(nodeLocations[activeNodeIndex, 1]);
                }
                ClearPathsFromPosition(activeNodeLocation);
                SetGridColours();
            }
        }

        /// <summary>
        /// Handles a drag over the cell at [a, b]. A neighbour of the tip goes to UpdatePaths, and
        /// landing on this colour's endpoint other than the starting one completes the pair. A
        /// farther cell is reached through TryToMakeItWork. If no route exists but the cell already
        /// has this colour, the path is cut back to it and freed cuts regrow.
        /// </summary>
        void CheckClickableBoard(GameObject obj, int a, int b)
        {
            if (obj == gridObjects[a, b])
            {
                lastPosition = gridObjects[a, b].transform.position;
                if (Mathf.Abs(activeNodeLocation.x - a) + Mathf.Abs(activeNodeLocation.y - b) == 1)
                {
                    UpdatePaths(activeNodeLocation, new Vector2Int(a, b), activeNodeIndex);

                    // && binds tighter than ||, so this reads as (at endpoint 0 and the drag
                    // didn't start there) or (at endpoint 1 and the drag didn't start there).
                    if (nodeLocations[activeNodeIndex, 0] == new Vector2Int(a, b) && starterNodeLocation != nodeLocations[activeNodeIndex, 0] ||
                        nodeLocations[activeNodeIndex, 1] == new Vector2Int(a, b) && starterNodeLocation != nodeLocations[activeNodeIndex, 1])
                    {
                        AudioManager.StopSound("KC Connect Dots FX Loop (Layer 2)");
                        AudioManager.Play("KC Connect success FX", SoundType.SFX, 1.0f);
                        // Locks out further extension until the button is released.
                        connectionLock = true;

                        DrawLineParticles(activeNodeIndex);

                        // In the tutorial, step 1 advances only when the whole board is solved;
                        // any other step advances as soon as its pair connects.
                        if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
                        {
                            if (SceneManager.Instance.tutorialStep == 1)
                            {
                                if (CheckForWin())
                                {
                                    SceneManager.Instance.FinishedStepTutorial(true);
                                    StartCoroutine(WaitForNextStep());

                                }
                            }
                            else
                            {
                                SceneManager.Instance.FinishedStepTutorial(true);
                                StartCoroutine(WaitForNextStep());
                            }
                        }

                    }
                }
                else if (activeNodeLocation != new Vector2Int(a, b))
                {
                    if (TryToMakeItWork(activeNodeLocation, new Vector2Int(a, b), activeNodeIndex))
                    {

                    }
                    else if (gridValues[a, b] == activeNodeIndex)
                    {
                        ClearPathsFromPosition(new Vector2Int(a, b));
                        ReplenishLineBreaks();
                        UpdateActiveNodeLocation(new Vector2Int(a, b));
                    }
                }
            }
        }

        /// <summary>
        /// Gives the connection effects a second, then ends the drag, pauses and shows the next
        /// tutorial panel.
        /// </summary>
        IEnumerator WaitForNextStep()
        {
            yield return new WaitForSeconds(1.0f);
            ClearDrag();
            paused = true;
            SceneManager.Instance.ShowInGameTutorial(false);
        }

        /// <summary>
        /// Advances the run timer by the frame time, starts the game-over sequence once time is up,
        /// and shows the remaining time as minutes and seconds.
        /// </summary>
        private void UpdateTime()
        {
            currentPuzzleTime += Time.deltaTime;

            if ((puzzleTime - currentPuzzleTime) <= 0.0f)
            {
                if (!lost)
                {
                    // Game over starts only while the UI animator is in its Idle state; otherwise
                    // lost stays false and it is tried again on later frames. The board is emptied
                    // and destroyed before End runs.
                    if (uiAnimations.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                    {
                        uiAnimations.Play("GameOver");
                        ClearGrid();
                        DestroyGrid();
                        timeDisplay.text = "0:00";
                        AudioManager.StopSoundOfType(SoundType.SFX);
                        AudioManager.Play("KC Game Over Static FX", SoundType.SFX, 1.0f, PlayMenuBGM);
                        StartCoroutine(End());
                        lost = true;
                    }
                }
            }

            if ((puzzleTime - currentPuzzleTime) <= 0.0f)
            {
                timeDisplay.text = "0:00";

            }
            else if (((puzzleTime - currentPuzzleTime) % 60) > 10)
            {
                // More than 10 seconds into the current minute, the seconds need no padding: 75.3
                // remaining shows 1:15.
                timeDisplay.text = "" + (int)((puzzleTime - currentPuzzleTime) / 60) + ":" + (int)((puzzleTime - currentPuzzleTime) % 60);
            }
            else
            {
                // Otherwise the seconds get a leading 0: 65 remaining shows 1:05, and 9.7 shows
                // 0:09.
                int minutes = ((int)(puzzleTime - currentPuzzleTime) / 60);
                int seconds = ((int)(puzzleTime - currentPuzzleTime) % 60);
                // The warning plays while the display reads 0:05.
                if (minutes == 0 && seconds == 5)
                {
                    
                    AudioManager.Play("KC 5 Second warning FX", SoundType.SFX, 1.0f);
                }
                timeDisplay.text = minutes.ToString() +":0"+seconds.ToString();
            }
        }

        /// <summary>
        /// Cell coordinate type used throughout this class; inside it, this name refers to this
        /// struct rather than Unity's own type. Equality compares both components, (-1, -1) marks
        /// 'no cell', and the default (0, 0) is a real cell.
        /// </summary>
        struct Vector2Int
        {
            public Vector2Int(int p1, int p2)
            {
                x = p1;
                y = p2;
            }

            public int x;
            public int y;

            public static bool operator == (Vector2Int c1, Vector2Int c2)
            {
                return (c1.x == c2.x && c1.y == c2.y);
            }

            public static bool operator != (Vector2Int c1, Vector2Int c2)
            {
                return (c1.x != c2.x || c1.y != c2.y);
            }

            public override bool Equals(object obj)
            {
                return x == ((Vector2Int)obj).x && y == ((Vector2Int)obj).y;
            }

            public override int GetHashCode()
            {
                return 0;
            }
        }
    }
}
