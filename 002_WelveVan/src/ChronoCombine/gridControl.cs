/*
 * Runs a flood-fill colour puzzle on a square grid of tile sprites: each cell holds a colour
 * index, and a region of active tiles grows outward from one random start tile. GenerateGrid
 * builds or reuses the tiles, rolls the colours, floods the start region and runs the depth-first
 * search GetGridMin, whose shortest move list stays in bestSolve and becomes gameControl.gridMin.
 * A colour press, from a button or a key in Update, repaints the active tiles and calls
 * AssessActiveTiles, which absorbs matching neighbours and reports a full grid to gameControl.
 * Update also times the reveal after a new grid and the sweep started by ClearBoard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;


namespace ChronoCombine
{
    public class gridControl : MonoBehaviour
    {
        /// <summary>
        /// Sibling component found in Awake; it supplies isPlaying, gridMin, MadeMove, PuzzleSolved
        /// and button positions.
        /// </summary>
        gameControl game;

        /// <summary>
        /// Side length in cells. It starts at 3 and is compared with the next requested size, so an
        /// unchanged size reuses the existing tiles.
        /// </summary>
        int gridSize = 3;
        /// <summary>
        /// Count of colours in play; colour indices run from 0 to this minus one and index into
        /// both sprite arrays.
        /// </summary>
        int numberOfColours = 4;

        /// <summary>
        /// Template tile, found by name in Awake and cloned once per cell.
        /// </summary>
        GameObject tileToLoad;
        /// <summary>
        /// Renderer of each cell's tile, indexed [x, y] with x across and y up.
        /// </summary>
        SpriteRenderer[,] colourGrid;
        /// <summary>
        /// Current colour index of each cell; after a move, every active tile carries the colour
        /// last pressed.
        /// </summary>
        int[,] colourValues;
        /// <summary>
        /// True for cells in the flooded region connected to the start tile.
        /// </summary>
        bool[,] activeTiles;

        /// <summary>
        /// Parent of all tile objects; its scale is set to 1/gridSize so the whole grid keeps the
        /// same overall size.
        /// </summary>
        Transform playArea;
        /// <summary>
        /// Sprites indexed by colour. Off sprites show cells outside the region, on sprites show
        /// cells inside it, and the clear sweep uses off sprite 6.
        /// </summary>
        public Sprite[] tileOffSprites = new Sprite[7];
        public Sprite[] tileOnSprites = new Sprite[7];

        /// <summary>
        /// Start tile of the flood; DoColourChange reads its colour as the region's colour.
        /// </summary>
        int startActiveX;
        int startActiveY;

        int[,] originalGrid;

        /// <summary>
        /// Shortest colour sequence found by GetGridMin for the current grid; GetButtonIndex reads
        /// from it.
        /// </summary>
        List<int> bestSolve = new List<int>();
        List<int> playerSolve = new List<int>();

        /// <summary>
        /// While true, Update swaps random tiles to their off sprites to reveal a new grid.
        /// </summary>
        public bool randomizeColours = false;
        /// <summary>
        /// Time left before the next reveal swap; it can go negative and is paid back in 0.03 s
        /// steps.
        /// </summary>
        float randomColourCD = 0f;
        /// <summary>
        /// Colour of the last press; a new animated grid first paints every tile with this colour's
        /// on sprite.
        /// </summary>
        int finalColourValue = 0;

        /// <summary>
        /// Colour of the last accepted press, so pressing it again is ignored; -1 means there has
        /// been no press yet.
        /// </summary>
        int prevColourClick = -1;
        /// <summary>
        /// Sweep state for ClearBoard: clearIndex is the distance reached so far and clearCD is the
        /// time until the next step.
        /// </summary>
        bool clearingGrid = false;
        int clearIndex = 0;
        float clearCD = 0f;


        /// <summary>
        /// Returns the colour at position index of the best solution, or 0 past its end. With
        /// bestSolve [2, 0, 3], index 1 gives 0 and index 5 also gives 0.
        /// </summary>
        public int GetButtonIndex(int index)
        {
            if(bestSolve != null && index < bestSolve.Count)
            {
                return bestSolve[index];
            }
            return 0;
        }

        /// <summary>
        /// Both lookups are by object name, so objects named "Tile Sprite" and "Play Area" must
        /// exist in the scene when this component wakes.
        /// </summary>
        void Awake()
        {
            game = GetComponent<gameControl>();

            tileToLoad = GameObject.Find("Tile Sprite");
            playArea = GameObject.Find("Play Area").transform;
        }

        /// <summary>
        /// Coroutine that sets up a new puzzle of size × size cells with colourNum colours. Unless
        /// skipAnimation is set, it waits 1.5 s while the reveal effect runs, then enables play and
        /// shows the final sprites.
        /// </summary>
        public IEnumerator GenerateGrid(int size, int colourNum, bool skipAnimation = false)
        {
            // A new puzzle starts with no previous press and no clear sweep in progress.
            prevColourClick = -1;
            clearingGrid = false;
            bool dontReplace = false;

            // With the same size as before, the tile objects and arrays are kept and only the
            // colours are rerolled.
            if(gridSize == size)
            {
                dontReplace = true;
            }

            numberOfColours = colourNum;
            gridSize = size;

            if(!dontReplace)
            {
                // Destroy removes objects only at the end of the frame, so childCount stays fixed
                // and indexing by i reaches every old tile.
                for (int i = 0; i < playArea.transform.childCount; i++)
                {
                    Destroy(playArea.GetChild(i).gameObject);               //clear existing tiles
                }

                // The area is reset to unit scale before tiles are added; it is shrunk by
                // 1/gridSize again once all tiles are in place.
                playArea.localScale = new Vector3(1f, 1f, 1f);       //reset play area scale to 1,1,1

                colourGrid = new SpriteRenderer[gridSize, gridSize];
                colourValues = new int[gridSize, gridSize];
                originalGrid = new int[gridSize, gridSize];
                activeTiles = new bool[gridSize, gridSize];
            }

            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    activeTiles[x, y] = false;
                    if (!dontReplace)
                    {
                        // Centres the grid on the play area: for gridSize 3, x = 0, 1, 2 gives
                        // offsets -1, 0 and 1.
                        GameObject go = Instantiate(tileToLoad, new Vector3(x - (gridSize / 2f) + (1f * 0.5f), y - (gridSize / 2f) + (1f * 0.5f), 0f), Quaternion.identity);
                        go.transform.parent = playArea;
                        colourGrid[x, y] = go.GetComponent<SpriteRenderer>();
                    }
                    // Paints every tile with the last pressed colour, so the reveal in Update can
                    // flip tiles to their new off sprites one by one.
                    if(!skipAnimation)  colourGrid[x, y].sprite = tileOnSprites[finalColourValue];
                    // Random.Range with ints excludes the upper bound, so colours run from 0 to
                    // numberOfColours - 1.
                    colourValues[x, y] = UnityEngine.Random.Range(0, numberOfColours);
                    originalGrid[x, y] = colourValues[x, y];
                }
            }
            // For example, gridSize 4 gives scale 0.25, so the four-unit grid spans one unit.
            playArea.localScale = new Vector3(1f, 1f, 1f) / gridSize;

            startActiveX = UnityEngine.Random.Range(0, gridSize);
            startActiveY = UnityEngine.Random.Range(0, gridSize);

            activeTiles[startActiveX, startActiveY] = true;

            // Grows the start tile into the full same-coloured region it touches, without changing
            // any sprites.
            AssessActiveTiles(colourValues[startActiveX, startActiveY], activeTiles, false);

            bestSolve.Clear();
            playerSolve.Clear();

            // GetGridMin receives a copy, which leaves activeTiles as the player's starting
            // region.
            bool[,] tempArray = new bool[gridSize, gridSize];
            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    tempArray[x, y] = activeTiles[x, y];
                }
            }

            List<int> noMoves = new List<int>();
            // The search fills bestSolve as a side effect, so bestSolve must be cleared just
            // before this call.
            int solveMoves = GetGridMin(noMoves, tempArray);

            game.gridMin = solveMoves;

            if (!skipAnimation)
            {
                randomizeColours = true;
                yield return new WaitForSeconds(1.5f);
            }
            // Play only starts after the reveal, and the loop below overwrites whatever the reveal
            // left on screen.
            game.isPlaying = true;
            randomizeColours = false;
            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    if (activeTiles[x, y])
                    {
                        // Every active tile shows the start tile's colour, because the flood only
                        // joined tiles of that colour.
                        colourGrid[x, y].sprite = tileOnSprites[colourValues[startActiveX, startActiveY]];
                        colourGrid[x, y].transform.Find("Particle System").GetComponent<ParticleSystem>().Play();
                    }
                    else
                    {
                        colourGrid[x, y].sprite = tileOffSprites[colourValues[x, y]];
                    }
                }
            }
            colourGrid[startActiveX, startActiveY].sprite = tileOnSprites[colourValues[startActiveX, startActiveY]];
        }

        /// <summary>
        /// Counts moves by a greedy rule on a copy of curActive. Each round floods the copy with
        /// every colour in turn and keeps the result covering the most tiles, with ties going to
        /// the higher colour index because of the &gt;= test. It stops once no tile is inactive.
        /// </summary>
        int GetGridApproximation(bool[,] curActive)
        {
            bool[,] tempActive = new bool[gridSize, gridSize];
            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    tempActive[x, y] = curActive[x, y];
                }
            }

            bool isSolved = false;
            int numMoves = 0;

            while (!isSolved)
            {
                isSolved = true;
                for (int x = 0; x < gridSize; x++)
                {
                    for (int y = 0; y < gridSize; y++)
                    {
                        if (tempActive[x, y] == false)
                        {
                            isSolved = false;
                        }
                    }
                }

                if (!isSolved)
                {
                    numMoves++;
                    int maxAmount = 0;

                    int[] moveActives = new int[numberOfColours];
                    bool[,] highestActives = new bool[gridSize, gridSize];


                    for (int c = 0; c < numberOfColours; c++)
                    {
                        moveActives[c] = 0;

                        bool[,] nextArray = new bool[gridSize, gridSize];

                        for (int x = 0; x < gridSize; x++)
                        {
                            for (int y = 0; y < gridSize; y++)
                            {
                                nextArray[x, y] = tempActive[x, y];
                            }
                        }

                        AssessActiveTiles(c, nextArray);

                        for (int x = 0; x < gridSize; x++)
                        {
                            for (int y = 0; y < gridSize; y++)
                            {
                                if (nextArray[x, y])
                                {
                                    moveActives[c]++;
                                }
                            }
                        }

                        if (moveActives[c] >= moveActives[maxAmount])
                        {
                            maxAmount = c;
                            for (int x = 0; x < gridSize; x++)
                            {
                                for (int y = 0; y < gridSize; y++)
                                {
                                    highestActives[x, y] = nextArray[x, y];
                                }
                            }
                        }
                    }

                    for (int x = 0; x < gridSize; x++)
                    {
                        for (int y = 0; y < gridSize; y++)
                        {
                            tempActive[x, y] = highestActives[x, y];
                        }
                    }
                }
            }

            return numMoves;
        }

        /// <summary>
        /// Depth-first search for the shortest colour sequence that activates every tile, starting
        /// from curActive after the moves already listed in moves. A solved state that is the first
        /// found, or shorter than bestSolve, replaces bestSolve, and every call returns the length
        /// of bestSolve as it stands afterwards. A branch is only explored while it is shorter than
        /// bestSolve, so once a solution is known, longer paths are cut off.
        /// </summary>
        int GetGridMin(List<int> moves, bool[,] curActive)
        {
            bool isSolved = true;

            // Size of the current region; a colour is only tried if it makes the region larger
            // than this.
            int Actives = 0;

            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    if (!curActive[x, y])
                    {
                        isSolved = false;
                    }
                    else
                    {
                        Actives++;
                    }
                }
            }

            if (isSolved)
            {
                // With bestSolve empty, the first complete path of, say, 5 moves is stored; a
                // later complete path of 4 moves replaces it, while one of 6 leaves it.
                if (bestSolve.Count == 0 || moves.Count < bestSolve.Count)
                {
                    bestSolve.Clear();

                    for (int i = 0; i < moves.Count; i++)
                    {
                        bestSolve.Add(moves[i]);
                    }

                    return moves.Count;
                }
                else
                {
                    return bestSolve.Count;
                }
            }
            else
            {
                if (moves.Count < bestSolve.Count || bestSolve.Count == 0)
                {
                    List<int> nextMoves = new List<int>();
                    for (int i = 0; i < moves.Count; i++)
                    {
                        nextMoves.Add(moves[i]);
                    }


                    // Region reached by the move kept in nextMoves; the follow-up search below
                    // starts from it.
                    bool[,] bestActives = new bool[gridSize, gridSize];

                    for (int c = 0; c < numberOfColours; c++)
                    {
                        if (moves.Count == 0 || c != moves[moves.Count - 1])    //don't do the same colour twice in a row
                        {
                            bool[,] nextArray = new bool[gridSize, gridSize];

                            for (int x = 0; x < gridSize; x++)
                            {
                                for (int y = 0; y < gridSize; y++)
                                {
                                    nextArray[x, y] = curActive[x, y];
                                }
                            }

                            // Floods without sprite changes, so the search leaves the screen as it
                            // is.
                            AssessActiveTiles(c, nextArray, false);

                            bool[,] copyArray = new bool[gridSize, gridSize];

                            int copyActives = 0;

                            for (int x = 0; x < gridSize; x++)
                            {
                                for (int y = 0; y < gridSize; y++)
                                {
                                    copyArray[x, y] = nextArray[x, y];
                                    if (copyArray[x, y])
                                    {
                                        copyActives++;
                                    }
                                }
                            }

                            // Colours that absorb no tile are skipped, which also bounds the
                            // search depth by the number of cells.
                            if (copyActives > Actives)
                            {
                                List<int> copyMoves = new List<int>();
                                for (int i = 0; i < moves.Count; i++)
                                {
                                    copyMoves.Add(moves[i]);
                                }
                                copyMoves.Add(c);

                                // The recursion may shorten bestSolve; tempMin is the length of
                                // bestSolve afterwards.
                                int tempMin = GetGridMin(copyMoves, copyArray);


                                // The right-hand test holds while nextMoves still equals moves, so
                                // the first colour that grows the region is kept. After that, a
                                // later colour only replaces it when bestSolve has become shorter
                                // than nextMoves.
                                if (tempMin < nextMoves.Count || (nextMoves.Count == moves.Count && tempMin > moves.Count))
                                {
                                    for (int x = 0; x < gridSize; x++)
                                    {
                                        for (int y = 0; y < gridSize; y++)
                                        {
                                            bestActives[x, y] = copyArray[x, y];
                                        }
                                    }

                                    nextMoves.Clear();
                                    for (int i = 0; i < copyMoves.Count; i++)
                                    {
                                        nextMoves.Add(copyMoves[i]);
                                    }
                                }
                            }
                        }
                    }

                    //regardless of if it's the same move as before, see if a new shorter collection of moves exists from the current state
                    if(nextMoves.Count < bestSolve.Count)
                    {
                        return GetGridMin(nextMoves, bestActives);
                    }
                    else
                    {
                        return bestSolve.Count;
                    }
                }
                else
                {
                    return bestSolve.Count;
                }
            }
        }

        /// <summary>
        /// Floods prevActive in place with moveCol. Any inactive cell next to an active one (right,
        /// left, up or down) whose colour equals moveCol becomes active, and with changeColours set
        /// its sprite switches to that colour's on sprite. A pass that adds nothing ends the
        /// recursion, so the depth is at most the number of cells.
        /// </summary>
        void AssessActiveTiles(int moveCol, bool[,] prevActive, bool changeColours = true)
        {
            bool isComplete = true;
            bool hasChanged = false;

            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    // Cells are marked during the scan, so a cell joined on the right or above is
                    // examined later in the same pass. For example, with row y=0 coloured 1, 2, 2,
                    // only (0,0) active and moveCol 2, scanning (0,0) joins (1,0), scanning (1,0)
                    // then joins (2,0), and the next pass adds nothing.
                    if (prevActive[x, y])
                    {

                        //check right
                        if (x + 1 < gridSize && prevActive[x + 1, y] == false && moveCol == colourValues[x + 1, y])
                        {
                            prevActive[x + 1, y] = true;
                            if (changeColours)
                            {
                                colourGrid[x + 1, y].sprite = tileOnSprites[moveCol];
                            }
                            hasChanged = true;
                        }

                        //check left
                        if (x - 1 >= 0 && prevActive[x - 1, y] == false && moveCol == colourValues[x - 1, y])
                        {
                            prevActive[x - 1, y] = true;
                            if (changeColours)
                            {
                                colourGrid[x - 1, y].sprite = tileOnSprites[moveCol];
                            }
                            hasChanged = true;
                        }

                        //check up
                        if (y + 1 < gridSize && prevActive[x, y + 1] == false && moveCol == colourValues[x, y + 1])
                        {
                            prevActive[x, y + 1] = true;
                            if (changeColours)
                            {
                                colourGrid[x, y + 1].sprite = tileOnSprites[moveCol];
                            }
                            hasChanged = true;
                        }

                        //check down
                        if (y - 1 >= 0 && prevActive[x, y - 1] == false && moveCol == colourValues[x, y - 1])
                        {
                            prevActive[x, y - 1] = true;
                            if (changeColours)
                            {
                                colourGrid[x, y - 1].sprite = tileOnSprites[moveCol];
                            }
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        isComplete = false;
                    }
                }
            }

            // Another pass is needed because a cell joined late in the scan (to the left or below)
            // may have matching neighbours that were already passed.
            if (hasChanged)
            {
                AssessActiveTiles(moveCol, prevActive, changeColours);
            }
            else if(changeColours)
            {
                // Particles play on the whole region once, from the pass that found nothing more
                // to add.
                for (int x = 0; x < gridSize; x++)
                {
                    for (int y = 0; y < gridSize; y++)
                    {
                        if (prevActive[x, y])
                        {
                            colourGrid[x, y].transform.Find("Particle System").GetComponent<ParticleSystem>().Play();
                        }
                    }
                }
            }

            // isComplete is false if any cell was inactive when the scan reached it; a full grid
            // only counts as solved while game.isPlaying is set.
            if (isComplete && game.isPlaying)
            {
                game.PuzzleSolved();
            }
            
        }

        /// <summary>
        /// Recolours the whole active region to the chosen colour, then floods from the start tile,
        /// whose colour is now index. Matching neighbours join, and the puzzle may be reported
        /// solved.
        /// </summary>
        void DoColourChange(int index)
        {
            //change all active colours to new colour, then update
            for (int x = 0; x < gridSize; x++)
            {
                for (int y = 0; y < gridSize; y++)
                {
                    if (activeTiles[x, y])
                    {
                        colourValues[x, y] = index;
                        colourGrid[x, y].sprite = tileOnSprites[colourValues[x, y]];
                    }
                }
            }
            AssessActiveTiles(colourValues[startActiveX, startActiveY], activeTiles, true);
        }

        /// <summary>
        /// Handles one player move. It is ignored when play is off or when the colour equals the
        /// last accepted one; otherwise it plays a sound, recolours and floods, and tells
        /// gameControl a move was made.
        /// </summary>
        public void PressColourButton(int index)
        {
            if (!game.isPlaying)
            {
                return;
            }

            if(prevColourClick == index)    //same colour clicked twice
            {
                return;
            }

            // Colours 0 to 3 each have their own sound; higher colours reuse the first one.
            switch (index)
            {
                case 0:
                    AudioManager.Play("CC btn Colour1", SoundType.SFX, .5f);
                    break;
                case 1:
                    AudioManager.Play("CC btn Colour2", SoundType.SFX, .5f);
                    break;
                case 2:
                    AudioManager.Play("CC btn Colour3", SoundType.SFX, .5f);
                    break;
                case 3:
                    AudioManager.Play("CC btn Colour4", SoundType.SFX, .5f);
                    break;
                default:
                    AudioManager.Play("CC btn Colour1", SoundType.SFX, .5f);
                    break;
            }

            prevColourClick = index;

            // Remembered so the next GenerateGrid can paint the tiles with this colour before the
            // reveal.
            finalColourValue = index;
            playerSolve.Add(index);
            DoColourChange(index);
            // Runs after DoColourChange, so any solved report from the flood comes before the move
            // is counted.
            game.MadeMove();

            // In tutorial mode, after a delay, the hint moves to the button for the next step of
            // the best solution.
            if (SceneManager.Instance.CheckTutorial())
            {
                StartCoroutine(WaitForTutorial());
            }
        }

        IEnumerator WaitForTutorial()
        {
            yield return new WaitForSeconds(1.0f);
            // tutorialStep picks a colour from bestSolve, and gameControl turns that colour into a
            // screen position.
            int newIndex = GetButtonIndex(SceneManager.Instance.tutorialStep);
            Vector3 pos = game.GetButtonPos(newIndex);
            SceneManager.Instance.ShowInGameTutorialAtLocation(pos);
        }

        /// <summary>
        /// Starts the clear sweep in Update; the first step comes after 0.25 s.
        /// </summary>
        public void ClearBoard()
        {
            clearingGrid = true;
            clearIndex = 0;
            clearCD = 0.25f;
        }

        // Update is called once per frame
        void Update()
        {
            // Each 0.125 s step raises clearIndex by one. Every tile whose distance sum is below
            // clearIndex turns to off sprite 6 with particles, once per tile.
            if (clearingGrid)
            {
                clearCD -= Time.deltaTime;
                if(clearCD < 0f)
                {
                    // Adding instead of resetting keeps the step rate even when a frame overshoots
                    // the timer.
                    clearCD += (0.5f / 4);
                    clearIndex++;

                    for (int x = 0; x < gridSize; x++)
                    {
                        for (int y = 0; y < gridSize; y++)
                        {
                            // Distance is measured across from column 3 and down from one row
                            // above the top. For gridSize 4, tile (3, 3) has sum 1 and clears at
                            // clearIndex 2, while tile (0, 0) has sum 7 and clears at clearIndex
                            // 8, about 1.1 s after ClearBoard.
                            int horDif = Mathf.Abs(3 - x);
                            int vertDif = gridSize - y;

                            int sum = horDif + vertDif;

                            if(sum < clearIndex)
                            {
                                if(colourGrid[x, y].sprite != tileOffSprites[6])
                                {
                                    colourGrid[x, y].sprite = tileOffSprites[6];
                                    colourGrid[x, y].transform.Find("Particle System").GetComponent<ParticleSystem>().Play();
                                }
                                // The sweep stops on the step that reaches tile (0, 0).
                                if(x == 0 && y == 0)
                                {
                                    clearingGrid = false;
                                }
                            }
                        }
                    }
                }
            }

            // Reveal effect: each 0.03 s of elapsed time turns one tile from its painted on sprite
            // to its own off sprite.
            if (randomizeColours)
            {
                randomColourCD -= Time.deltaTime;
                if (randomColourCD < 0f)
                {
                    int numSwitches = 0;

                    // Counts how many 0.03 s intervals passed this frame. For example, a 0.1 s
                    // frame with the timer at 0 gives 4 switches and leaves 0.02 s.
                    while (randomColourCD < 0f)
                    {
                        randomColourCD += .03f;
                        numSwitches++;
                    }

                    for (int j = 0; j < numSwitches; j++)
                    {
                        int x = UnityEngine.Random.Range(0, gridSize);
                        int y = UnityEngine.Random.Range(0, gridSize);

                        bool isTileOn = false;

                        // Steps away from the random tile with wrapping offsets until it finds one
                        // whose sprite is not yet its off sprite. The tile the search ends on gets
                        // its off sprite, even if no such tile was found.
                        for (int i = 0; i < gridSize; i++)
                        {
                            for (int k = 0; k < gridSize; k++)
                            {
                                if (colourGrid[x, y].sprite != tileOffSprites[colourValues[x, y]])
                                {
                                    isTileOn = true;
                                }
                                else
                                {
                                    x = (x + i) % gridSize;
                                    y = (y + k) % gridSize;
                                }

                                if (isTileOn)
                                {
                                    break;
                                }
                            }
                            if (isTileOn)
                            {
                                break;
                            }
                        }

                        colourGrid[x, y].sprite = tileOffSprites[colourValues[x, y]];
                    }
                }
            }

            //Keyboard Commands
            if (Input.GetKeyDown(KeyCode.A))
            {
                PressColourButton(0);
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                PressColourButton(1);
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                PressColourButton(2);
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                PressColourButton(3);
            }
            // Keys A, S, D and F always send colours 0 to 3. G, H, J and K only work when that
            // many colours are in play, and K also needs an eighth on sprite.
            if (numberOfColours > 4 && Input.GetKeyDown(KeyCode.G))
            {
                PressColourButton(4);
            }
            if (numberOfColours > 5 && Input.GetKeyDown(KeyCode.H))
            {
                PressColourButton(5);
            }
            if (numberOfColours > 6 && Input.GetKeyDown(KeyCode.J))
            {
                PressColourButton(6);
            }
            if (numberOfColours > 7 && tileOnSprites.Length > 7 && Input.GetKeyDown(KeyCode.K))
            {
                PressColourButton(7);
            }
            
        }
    }
}
