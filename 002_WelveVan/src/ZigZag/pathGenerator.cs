using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZigZag
{
    /// <summary>
    /// Builds the left and right walls of a diagonal zig-zag track from pooled pieces. It queues
    /// each generated turn for the player and fills corridor pieces beside the track. Each side's
    /// next attach point is kept in placements.
    /// </summary>
    public class pathGenerator : MonoBehaviour
    {
        private Transform player;
        private DiagonalDir curPlayerDir = DiagonalDir.UpRight;
        private DiagonalDir curPathDir = DiagonalDir.UpRight;
        public PathSide prevPlayerTurn;
        public GameObject[] leftWallPrefabs;
        public GameObject[] leftInnerCornerPrefabs;
        public GameObject[] leftOuterCornerPrefabs;
        public GameObject[] rightWallPrefabs;
        public GameObject[] rightInnerCornerPrefabs;
        public GameObject[] rightOuterCornerPrefabs;
        public GameObject ticketPrefab;
        public GameObject[] corridorPrefabs;

        private int ticketIndex = 0;
        private int corridorIndex = 0;

        private float pathWidth = 0f;                 // width of the next path turn
        private float rightAheadOfLeft = 0f;          // how much right outer wall is ahead of left outer wall

        private float playerCollisionRadius = 0.85f;  // based on square size

        //// Path Segment Polling variables
        private pathSegment[,] wallPool = new pathSegment[2, 150];
        private pathSegment[,] innerCornerPool = new pathSegment[2, 10];
        private pathSegment[,] outerCornerPool = new pathSegment[2, 10];
        private int[] wallIndex = new int[2];
        private int[] innerCornerIndex = new int[2];
        private int[] outerCornerIndex = new int[2];

        private ticket[] ticketPool = new ticket[14];
        private Transform[] corridorPool = new Transform[800];
        private List<Transform> extendingCorridors = new List<Transform>();

        // Store the active path pieces
        private Transform[] placements = new Transform[2];
        private Transform[] pathHolders = new Transform[2];
        private Transform[] starts = new Transform[2];

        private Queue moveQ = new Queue();             // next turns the game will take
        private Queue<PathSide> corridorTurnQ = new Queue<PathSide>();
        private Queue<DiagonalDir> corridorPathQ = new Queue<DiagonalDir>();
        private Queue<float> corridorWidthQ = new Queue<float>();

        private Queue[] pathQ = new Queue[2];          // active path
        private Queue nextTurnWidth = new Queue();     // Contains the width of following potential paths

        private int ticketCD = 15;                     // Minimum pieces in-between ticket sections
        private bool playerLostTurn = false;           // Set to true if player missses a turn
        private DiagonalDir lostTurn;                  // contains reference to a missed turn

        private int curColour = 0;                     // current colour of lights

        public bool updating = false;

        private LayerMask noTicketLayer;

        public enum PathSide {
            Left,
            Right
        };

        public enum DiagonalDir {
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
        };

        void Start()
        {
            player = GameObject.Find("Player").transform;
            // Raycasts use this mask so they hit every layer except "Special".
            noTicketLayer = ~(1 << LayerMask.NameToLayer("Special"));

            for (int i = 0; i < 2; i++)
            {
                wallIndex[i] = 0;
                innerCornerIndex[i] = 0;
                outerCornerIndex[i] = 0;
                pathQ[i] = new Queue();
            }

            pathHolders[(int)PathSide.Left] = transform.Find("ActiveLeft");
            pathHolders[(int)PathSide.Right] = transform.Find("ActiveRight");

            starts[(int)PathSide.Left] = transform.Find("LeftStart");
            starts[(int)PathSide.Right] = transform.Find("RightStart");

            // Pool all the wall pieces
            for(int w = 0; w < wallPool.GetLength(1); w++)
            {
                // Left walls
                GameObject g = Instantiate(leftWallPrefabs[Random.Range(0, leftWallPrefabs.Length)], Vector3.down * 100, Quaternion.identity);
                wallPool[(int)PathSide.Left, w] = g.GetComponent<pathSegment>();
                wallPool[(int)PathSide.Left, w].transform.parent = transform;
                wallPool[(int)PathSide.Left, w].TurnOffPath();

                // Right walls
                g = Instantiate(rightWallPrefabs[Random.Range(0, rightWallPrefabs.Length)], Vector3.down * 100, Quaternion.identity);
                wallPool[(int)PathSide.Right, w] = g.GetComponent<pathSegment>();
                wallPool[(int)PathSide.Right, w].transform.parent = transform;
                wallPool[(int)PathSide.Right, w].TurnOffPath();
            }

            // Pool all the inner corner pieces
            for(int w = 0; w < innerCornerPool.GetLength(1); w++)
            {
                // Left Inner Corners
                GameObject g = Instantiate(leftInnerCornerPrefabs[Random.Range(0, leftInnerCornerPrefabs.Length)], Vector3.down * 100, Quaternion.identity);
                innerCornerPool[(int)PathSide.Left, w] = g.GetComponent<pathSegment>();
                innerCornerPool[(int)PathSide.Left, w].transform.parent = transform;
                innerCornerPool[(int)PathSide.Left, w].TurnOffPath();

                // Right Inner Corners
                g = Instantiate(rightInnerCornerPrefabs[Random.Range(0, rightInnerCornerPrefabs.Length)], Vector3.down * 100, Quaternion.identity);
                innerCornerPool[(int)PathSide.Right, w] = g.GetComponent<pathSegment>();
                innerCornerPool[(int)PathSide.Right, w].transform.parent = transform;
                innerCornerPool[(int)PathSide.Right, w].TurnOffPath();
            }

            // Pool all the outer corner pieces
            for(int w = 0; w < outerCornerPool.GetLength(1); w++)
            {
                // Left Outer Corners
                GameObject g = Instantiate(leftOuterCornerPrefabs[Random.Range(0, leftOuterCornerPrefabs.Length)], Vector3.down * 100, Quaternion.identity);
                outerCornerPool[(int)PathSide.Left, w] = g.GetComponent<pathSegment>();
                outerCornerPool[(int)PathSide.Left, w].transform.parent = transform;
                outerCornerPool[(int)PathSide.Left, w].TurnOffPath();

                // Right Outer Corners
                g = Instantiate(rightOuterCornerPrefabs[Random.Range(0, rightOuterCornerPrefabs.Length)], Vector3.down * 100, Quaternion.identity);
                outerCornerPool[(int)PathSide.Right, w] = g.GetComponent<pathSegment>();
                outerCornerPool[(int)PathSide.Right, w].transform.parent = transform;
                outerCornerPool[(int)PathSide.Right, w].TurnOffPath();
            }

            // Pool all the tickets
            for(int t = 0; t < ticketPool.Length; t++)
            {
                GameObject g = Instantiate(ticketPrefab, Vector3.down * 100, Quaternion.identity);
                ticketPool[t] = g.GetComponent<ticket>();
                ticketPool[t].transform.parent = transform;
                ticketPool[t].Deactivate();
            }

            // Pool corridor pieces
            for(int c = 0; c < corridorPool.Length; c++)
            {
                // The -45° z rotation lines corridor pieces up with the diagonal track.
                GameObject g = Instantiate(corridorPrefabs[Random.Range(0, corridorPrefabs.Length)], Vector3.down * 100, Quaternion.Euler(new Vector3(0, 0, -45)));
                corridorPool[c] = g.transform;
                corridorPool[c].transform.parent = transform;
                corridorPool[c].GetComponent<Renderer>().enabled = false;
            }
        }

        public void ResetPath()
        {

            for (int w = 0; w < wallPool.GetLength(1); w++)
            {
                wallPool[(int)PathSide.Left, w].TurnOffPath();
                wallPool[(int)PathSide.Right, w].TurnOffPath();
            }

            for (int w = 0; w < innerCornerPool.GetLength(1); w++)
            {
                innerCornerPool[(int)PathSide.Left, w].TurnOffPath();
                innerCornerPool[(int)PathSide.Right, w].TurnOffPath();
            }

            for (int w = 0; w < outerCornerPool.GetLength(1); w++)
            {
                outerCornerPool[(int)PathSide.Left, w].TurnOffPath();
                outerCornerPool[(int)PathSide.Right, w].TurnOffPath();
            }

            for (int t = 0; t < ticketPool.Length; t++)
            {
                ticketPool[t].Deactivate();
            }

            for (int c = 0; c < corridorPool.Length; c++)
            {
                corridorPool[c].GetComponent<Renderer>().enabled = false;
            }

            rightAheadOfLeft = 0;

            pathQ[(int)PathSide.Left].Clear();
            pathQ[(int)PathSide.Right].Clear();
            moveQ.Clear();
            nextTurnWidth.Clear();
            corridorTurnQ.Clear();
            corridorPathQ.Clear();
            corridorWidthQ.Clear();

            curPlayerDir = DiagonalDir.UpRight;
            curPathDir = DiagonalDir.UpRight;

            playerLostTurn = false;

            possibleRight = false;
            possibleLeft = false;

            curColour = 0;

            // Runs last because it enqueues into the queues and uses the directions cleared above.
            // Pool cursors are not reset, so placement continues from the current slots.
            InitialPathSetup();
        }

        // Setup the initial path segments and populate the queue
        void InitialPathSetup()
        {

            // Setup intial distance between path sides
            pathWidth = Vector3.Distance(starts[(int)PathSide.Left].position, starts[(int)PathSide.Right].position);

            // Setup both segments
            for (int i = 0; i < 2; i++) {
                // The start pieces are the same for both sides; all later pieces attach to the
                // point each one returns.
                wallPool[i, wallIndex[i]].PlacePath(starts[i]);
                wallPool[i, wallIndex[i]].transform.parent = pathHolders[i];
                pathQ[i].Enqueue(wallPool[i, wallIndex[i]].gameObject);
                placements[i] = wallPool[i, wallIndex[i]].GetNextPoint();
                wallIndex[i] = (wallIndex[i] + 1) % wallPool.GetLength(1);
            }

            int cStart = corridorIndex;
            PlaceCorridorPiece(placements[(int)PathSide.Left].position);

            ExtendCorridorFromPoint(placements[(int)PathSide.Left].position, DiagonalDir.DownRight, Vector3.zero);

            extendingCorridors.Clear();
            // Walks the ring from cStart to the current index with wraparound, collecting every
            // piece placed by the two calls above.
            for(int cBuild = cStart; cBuild != corridorIndex; cBuild = (cBuild + 1) % corridorPool.Length)
            {
                extendingCorridors.Add(corridorPool[cBuild]);
            }

            // Setup 20 more segments
            for (int i = 0; i < 20; i++)
            {
                GenerateStraight();
            }

            for (int i = 1; i < 15; i++)
                SelectNextPiece();
        }

        // Adds a filler corridor piece from a specific source
        void AddSingleCorridorToPoint(Vector3 fromPoint, DiagonalDir direction)
        {
            // Diagonal size is 2x2
            Vector3 rayStart = fromPoint + Vector3.Normalize(GetVector3FromDiagonal(direction)) * 2f;

            PlaceCorridorPiece(rayStart);

        }

        // Fills all corridors available from the given point in a specific direction
        void ExtendCorridorFromPoint(Vector3 fromPoint, DiagonalDir direction, Vector3 raycastOffset)
        {
            Vector3 rayOrigin = fromPoint;
            float distance = GetCollisionDistance(rayOrigin + raycastOffset, direction);

            Vector3 rayDirection = Vector3.Normalize(GetVector3FromDiagonal(direction)) * 2f;

            // A miss returns infinity, and infinity minus 2 stays infinity, so the upper bound is
            // what lets this loop end. One piece goes down per 2 units while at least 1 remains: a
            // distance of 5 places 3 pieces.
            while (distance >= 1f && distance < float.PositiveInfinity)
            {
                Vector3 rayStart = rayOrigin + rayDirection;

                PlaceCorridorPiece(rayStart);

                rayOrigin = rayStart;

                // reduce distance remaining
                distance -= 2f;
            }
        }

        void ExtendCorridorByAmount(Vector3 fromPoint, DiagonalDir direction, float amount)
        {
            Vector3 rayOrigin = fromPoint;
            float distance = amount;

            Vector3 rayDirection = Vector3.Normalize(GetVector3FromDiagonal(direction)) * 2f;

            while (distance >= 1f && distance < float.PositiveInfinity)
            {
                Vector3 rayStart = rayOrigin + rayDirection;

                PlaceCorridorPiece(rayStart);

                rayOrigin = rayStart;

                // reduce distance remaining
                distance -= 2f;
            }
        }

        Transform[] ExtendCorridorFromPointAndReturnClose(Vector3 fromPoint, DiagonalDir direction, float distance, Vector3 raycastOffset)
        {
            List<Transform> closeCorridors = new List<Transform>();

            Vector3 rayOrigin = fromPoint;
            float rayDistance = GetCollisionDistance(rayOrigin + raycastOffset, direction);

            Vector3 rayDirection = Vector3.Normalize(GetVector3FromDiagonal(direction)) * 2f;

            while (rayDistance >= 1f && rayDistance < float.PositiveInfinity)
            {
                // The index is captured before PlaceCorridorPiece advances it, so it names the
                // piece just placed.
                int corridorIncrement = corridorIndex;
                Vector3 rayStart = rayOrigin + rayDirection;

                PlaceCorridorPiece(rayStart);

                rayOrigin = rayStart;

                // reduce distance remaining
                rayDistance -= 2f;

                // Pieces are kept once the remaining distance is within the given range, i.e. the
                // last pieces before the hit.
                if(rayDistance <= distance || rayDistance == float.PositiveInfinity)
                {
                    closeCorridors.Add(corridorPool[corridorIncrement]);
                }
            }

            return closeCorridors.ToArray();
        }

        Transform[] ExtendCorridorByAmountAndReturnClose(Vector3 fromPoint, DiagonalDir direction, float distance, float amount)
        {
            List<Transform> closeCorridors = new List<Transform>();

            Vector3 rayOrigin = fromPoint;
            float newDistance = amount;

            Vector3 rayDirection = Vector3.Normalize(GetVector3FromDiagonal(direction)) * 2f;

            while (newDistance >= 1f && newDistance < float.PositiveInfinity)
            {
                int corridorIncrement = corridorIndex;
                Vector3 rayStart = rayOrigin + rayDirection;

                PlaceCorridorPiece(rayStart);

                rayOrigin = rayStart;

                // reduce distance remaining
                newDistance -= 2f;

                if (newDistance <= distance || newDistance == float.PositiveInfinity)
                {
                    closeCorridors.Add(corridorPool[corridorIncrement]);
                }
            }

            return closeCorridors.ToArray();
        }

        void PlaceCorridorPiece(Vector3 position)
        {
            // The incoming z is always replaced by 5. The index wraps, so the 801st placement
            // reuses the oldest piece.
            corridorPool[corridorIndex].position = new Vector3(position.x, position.y, 5);
            corridorPool[corridorIndex].GetComponent<Renderer>().enabled = true;
            corridorIndex = (corridorIndex + 1) % corridorPool.Length;
        }

        // Study the collisions of the new potential path segments to pick a good path
        void SelectNextPiece()
        {

            // Study next Diagonal left piece
            if(!possibleLeft)
            {
                // The probe starts midway between the two attach points, pushed one unit along the
                // left piece's up vector, and is cast sideways.
                Vector3 origin = Vector3.Lerp(placements[(int)PathSide.Left].position, placements[(int)PathSide.Right].position, 0.5f) + placements[(int)PathSide.Left].up;
                Vector3 dir = -placements[(int)PathSide.Left].right;

                bool rayCol = CheckForCollision(origin, dir);

                if (!rayCol)
                {
                    // Once an opening is seen, it stays latched until a turn is generated; ticket
                    // sections do not clear it.
                    possibleLeft = true;
                }
            }

            // Check Diagonal Right
            if(!possibleRight)
            {
                Vector3 origin = Vector3.Lerp(placements[(int)PathSide.Left].position, placements[(int)PathSide.Right].position, 0.5f) + placements[(int)PathSide.Left].up;
                Vector3 dir = placements[(int)PathSide.Left].right;

                bool rayCol = CheckForCollision(origin, dir);

                if (!rayCol)
                {
                    possibleRight = true;
                }
            }

            // Decide on a path
            int pathChoice = Random.Range(0, 100);

            // 20% chance to generate a turn

            if (pathChoice < 20 && possibleRight)
            {
                GenerateTurn(PathSide.Right, Random.Range(5f, 8f));

                possibleLeft = false;
                possibleRight = false;
            }
            else if (pathChoice < 40 && possibleLeft)
            {
                GenerateTurn(PathSide.Left, Random.Range(5f, 8f));

                possibleLeft = false;
                possibleRight = false;
            }
            else if (pathChoice >= 40 && pathChoice < 45 && possibleRight && ticketCD <= 0)
            {
                GenerateTicketSection(PathSide.Right);
                ticketCD = 15;
            }
            else if (pathChoice >= 45 && pathChoice < 50 && possibleLeft && ticketCD <= 0)
            {
                GenerateTicketSection(PathSide.Left);
                ticketCD = 15;
            }
            else    // Basic path piece, 50% chance
            {
                GenerateStraight();
            }

            // Decremented on every call and may go negative. A ticket section is followed by at
            // least 15 calls before the next one.
            ticketCD--;
        }

        bool possibleRight = false;
        bool possibleLeft = false;

        // check up
        bool CheckForCollision(Vector3 origin, Vector3 direction)
        {
            Ray localRay = new Ray(origin, direction);
            RaycastHit hit;

            if (Physics.Raycast(localRay, out hit, Mathf.Infinity, noTicketLayer))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // check up
        float GetCollisionDistance(Vector3 origin, Vector3 direction)
        {
            Ray localRay = new Ray(origin, direction);
            RaycastHit hit;

            if (Physics.Raycast(localRay, out hit, Mathf.Infinity, noTicketLayer))
            {
                // A hit on an object named "Ticket(Clone)" is treated as open space. The
                // DiagonalDir overload below has no such exception.
                if(hit.collider.name != "Ticket(Clone)")
                    return Vector3.Distance(origin, hit.point);
                else
                    return float.PositiveInfinity;
            }

            return float.PositiveInfinity;
        }

        float GetCollisionDistance(Vector3 origin, DiagonalDir dir4)
        {
            // Contert Diagonal to Vector
            Vector3 direction = GetVector3FromDiagonal(dir4);

            // Ray normalizes its direction, so the distance is in world units even though the
            // diagonal vector is √2 long.
            Ray localRay = new Ray(origin, direction);
            RaycastHit hit;

            if (Physics.Raycast(localRay, out hit, Mathf.Infinity, noTicketLayer))
            {
                return Vector3.Distance(origin, hit.point);
            }

            return float.PositiveInfinity;
        }

        /// <summary>
        /// Left rotates the diagonal a quarter turn counter-clockwise and Right clockwise, e.g.
        /// UpRight becomes UpLeft or DownRight.
        /// </summary>
        DiagonalDir GetDiagonalFromTurn(DiagonalDir from, PathSide turn)
        {
            switch (from)
            {
                case DiagonalDir.DownLeft:
                    {
                        if (turn == PathSide.Left)
                            return DiagonalDir.DownRight;
                        else if (turn == PathSide.Right)
                            return DiagonalDir.UpLeft;
                    }
                    break;
                case DiagonalDir.DownRight:
                    {
                        if (turn == PathSide.Left)
                            return DiagonalDir.UpRight;
                        else if (turn == PathSide.Right)
                            return DiagonalDir.DownLeft;
                    }
                    break;
                case DiagonalDir.UpLeft:
                    {
                        if (turn == PathSide.Left)
                            return DiagonalDir.DownLeft;
                        else if (turn == PathSide.Right)
                            return DiagonalDir.UpRight;
                    }
                    break;
                case DiagonalDir.UpRight:
                    {
                        if (turn == PathSide.Left)
                            return DiagonalDir.UpLeft;
                        else if (turn == PathSide.Right)
                            return DiagonalDir.DownRight;
                    }
                    break;
            }

            return DiagonalDir.UpRight;
        }

        DiagonalDir GetOppositeDiagonal(DiagonalDir of)
        {
            switch (of)
            {
                case DiagonalDir.DownLeft:
                    return DiagonalDir.UpRight;
                case DiagonalDir.DownRight:
                    return DiagonalDir.UpLeft;
                case DiagonalDir.UpLeft:
                    return DiagonalDir.DownRight;
                case DiagonalDir.UpRight:
                    return DiagonalDir.DownLeft;
            }

            return DiagonalDir.UpRight;
        }

        /// <summary>
        /// Any pair not matched below, including the same or the opposite diagonal, yields Left.
        /// </summary>
        PathSide GetTurnFromDiagonals(DiagonalDir from, DiagonalDir to)
        {
            switch (from)
            {
                case DiagonalDir.DownLeft:
                    {
                        if (to == DiagonalDir.UpLeft)
                            return PathSide.Right;
                        else if (to == DiagonalDir.DownLeft)
                            return PathSide.Left;
                    }
                    break;
                case DiagonalDir.DownRight:
                    {
                        if (to == DiagonalDir.DownLeft)
                            return PathSide.Right;
                        else if (to == DiagonalDir.UpRight)
                            return PathSide.Left;
                    }
                    break;
                case DiagonalDir.UpLeft:
                    {
                        if (to == DiagonalDir.UpRight)
                            return PathSide.Right;
                        else if (to == DiagonalDir.DownLeft)
                            return PathSide.Left;
                    }
                    break;
                case DiagonalDir.UpRight:
                    {
                        if (to == DiagonalDir.DownRight)
                            return PathSide.Right;
                        else if (to == DiagonalDir.UpLeft)
                            return PathSide.Left;
                    }
                    break;
            }

            return PathSide.Left;
        }

        // Turn a simple diagonal into a Vector3
        Vector3 GetVector3FromDiagonal(DiagonalDir dir4)
        {
            // The result has length √2; callers normalize it before scaling.
            Vector3 direction = Vector3.zero;

            if (dir4 == DiagonalDir.DownLeft)
            {
                direction = new Vector3(-1, -1, 0);
            }
            else if (dir4 == DiagonalDir.DownRight)
            {
                direction = new Vector3(1, -1, 0);
            }
            else if (dir4 == DiagonalDir.UpLeft)
            {
                direction = new Vector3(-1, 1, 0);
            }
            else if (dir4 == DiagonalDir.UpRight)
            {
                direction = new Vector3(1, 1, 0);
            }

            return direction;
        }

        public void ValidateTurn()
        {
            // Only clears the pending turn once the player, looking along the missed direction, is
            // inside that turn's width. Peek throws if nextTurnWidth is empty.
            if(playerLostTurn && GetCollisionDistance(player.position, lostTurn) + playerCollisionRadius < (float)nextTurnWidth.Peek())
            {
                Debug.Log("Recovery Cleared");
                nextTurnWidth.Dequeue();
                moveQ.Dequeue();
                playerLostTurn = false;
            }
        }

        public DiagonalDir GetNextTurn()
        {
            if (playerLostTurn)
            {
                playerLostTurn = false;
                prevPlayerTurn = GetTurnFromDiagonals(curPlayerDir, lostTurn);
                curPlayerDir = lostTurn;
                return (curPlayerDir);
            }

            // Only continue collision checks if there is something in the queue
            if (moveQ.Count > 0)
            {
                // Finally, check whether player has made the check
                if (GetCollisionDistance(player.position, player.up) + playerCollisionRadius < (float)nextTurnWidth.Peek())
                {
                    nextTurnWidth.Dequeue();
                    prevPlayerTurn = GetTurnFromDiagonals(curPlayerDir, (DiagonalDir)moveQ.Peek());
                    curPlayerDir = (DiagonalDir)moveQ.Dequeue();
                    return (curPlayerDir);
                }
                else                                            // Player has missed the turn
                {
                    // Neither queue is dequeued on a miss. The pending turn stays at the head,
                    // lostTurn keeps the direction the player was travelling, and the next call
                    // returns that direction.
                    playerLostTurn = true;
                    lostTurn = curPlayerDir;
                    prevPlayerTurn = GetTurnFromDiagonals(curPlayerDir, (DiagonalDir)moveQ.Peek());
                    curPlayerDir = (DiagonalDir)moveQ.Peek();
                    return curPlayerDir;
                }
            }

            // With no queued turn, a random side is chosen so the player still has a direction.
            DiagonalDir randDir = GetDiagonalFromTurn(curPlayerDir, (PathSide)Random.Range(0, 2));
            prevPlayerTurn = GetTurnFromDiagonals(curPlayerDir, randDir);
            curPlayerDir = randDir;
            return curPlayerDir;
        }

        void PlaceTicket(Vector3 position)
        {
            ticketPool[ticketIndex].transform.position = position;
            ticketPool[ticketIndex].Activate();

            ticketIndex = (ticketIndex + 1) % ticketPool.Length;
        }

        /// <summary>
        /// Cycles the light colour through 0 to 4 and lays a 7-ticket trail. It then opens a
        /// 25-wide arm that a later narrowing turn closes.
        /// </summary>
        void GenerateTicketSection(PathSide turn)
        {
            curColour = (curColour + 1) % 5;

            float ticketTrailWidth = pathWidth / 2f;

            int turnArmAllowance = (int)ticketTrailWidth;

            // Scales collision distance to a forwards movement vector
            Vector3 rayDir = Vector3.Normalize(GetVector3FromDiagonal(curPathDir)) * 5f;

            Vector3 turnDir = Vector3.Normalize(GetVector3FromDiagonal(GetDiagonalFromTurn(curPathDir, turn))) * 5f;

            // The first ticket sits 7.5 units ahead of the path centre, since rayDir is 5 units
            // long.
            Vector3 walker = Vector3.Lerp(placements[(int)PathSide.Left].position, placements[(int)PathSide.Right].position, 0.5f) + rayDir * 1.5f;

            int forwardTicketCount = 0;
            int rightTicketCount = 0;

            PlaceTicket(walker);

            for(int s = 0; s < 6; s++)
            {
                int val;

                // Steps are random until one count reaches 3, then the lower count gets every
                // remaining step. That always ends at 3 forward and 3 sideways, so 7 tickets in
                // all; the 14-slot ticket pool holds two sections.
                if (forwardTicketCount < 3 && rightTicketCount < 3)
                {
                    val = Random.Range(0, 2);
                }
                else if (forwardTicketCount < rightTicketCount)
                {
                    val = 0;
                }
                else
                {
                    val = 1;
                }

                if(val == 0)
                {
                    walker += rayDir;
                    PlaceTicket(walker);
                    forwardTicketCount++;
                }
                else
                {
                    walker += turnDir;
                    PlaceTicket(walker);
                    rightTicketCount++;
                }
            }

            // generate the turn, fill in series of walls that reduce the total width regardless of the turn
            PathSide pathSpacer = (PathSide)(((int)turn + 1) % 2);
            GenerateTurn(turn, 25);
            // Example: pathWidth 6.56 gives an allowance of 3, so 7 narrow straights. A pathWidth
            // of 22 or more gives none.
            for (int gen = 0; gen < 10 - turnArmAllowance; gen++)
                GenerateStraight(true);
            // Turns back toward the opposite side to a width of 5 after the wide ticket arm.
            GenerateTurn(pathSpacer, 5f);
        }

        void GenerateStraight(bool ticket = false)
        {
            for (int i = 0; i < 2; i++)
            {
                PlaceWallPiece((PathSide)i);
            }
        }

        /// <summary>
        /// Places the outer corner on the turning side, then walls and an inner corner on the other
        /// side to reach the new width, then extra walls on that side for spacing.
        /// </summary>
        void GenerateTurn(PathSide direction, float newDesiredWidth)
        {
            PlaceOuterPiece(direction);

            PathSide mainSide;

            float mainStart = 0f;

            // need to start turn lower than the path width, width smaller

            if (direction == PathSide.Left)
            {
                mainSide = PathSide.Right;
                // rightAheadOfLeft moves the main side's start by how far the right wall already
                // leads the left. Its sign is flipped for the other direction below.
                mainStart = -(1.44f) + rightAheadOfLeft;
            }
            else
            {
                mainSide = PathSide.Left;
                mainStart = -(1.44f) - rightAheadOfLeft;
            }

            // Build main side first
            for(; Mathf.Abs(mainStart - newDesiredWidth) > 1f; mainStart -= -(2))
            {
                PlaceWallPiece(mainSide);
            }

            PlaceInnerPiece(mainSide);

            // Do spacing here so:
            // 1) we can use the main one to decide spacing
            // 2) not interfre with mainSides path building

            // Calculate Neccessary spacing
            float space = -(pathWidth + 1.44f);

            // Example: pathWidth 6.56 gives space -8, so 4 walls bring it to 0. pathWidth 5 gives
            // -6.44, so 3 walls bring it to -0.44. The leftover, never more than 1 in size,
            // becomes rightAheadOfLeft.
            for(;Mathf.Abs(space) > 1f; space -= -(2))
            {
                PlaceWallPiece(mainSide);
            }

            if (direction == PathSide.Left)
            {
                rightAheadOfLeft = space;
            }
            else
            {
                rightAheadOfLeft = -space;
            }

            pathWidth = mainStart;

            // nextTurnWidth, moveQ and the three corridor queues each get exactly one entry per
            // turn. GetNextTurn peeks nextTurnWidth whenever moveQ is non-empty, so the two must
            // stay in step.
            nextTurnWidth.Enqueue(pathWidth);

            // Ok queue this next direction up into the queue I guess
            // What else do I know about a turn?
            // I mean, I've already extended the collision boxes, I just need to add it to the queue so the player can see it
            DiagonalDir newPathDir = GetDiagonalFromTurn(curPathDir, direction);
            moveQ.Enqueue(newPathDir);

            corridorTurnQ.Enqueue(direction);
            corridorPathQ.Enqueue(curPathDir);
            corridorWidthQ.Enqueue(pathWidth);

            curPathDir = newPathDir;

        }

        void UpdateCorridors(PathSide turn, DiagonalDir dir, float width)
        {
            Transform[] nc = new Transform[0];

            // This is getting the left arm of the corridor, warped to be left of the outer track already instead of from the centre of the track
            Vector3 rayOffset = Vector3.Normalize(GetVector3FromDiagonal(GetDiagonalFromTurn(dir, PathSide.Right)));

            // Measured once from the first corridor, offset one unit toward the right-hand
            // diagonal. Every corridor is then extended by this same amount.
            float smallestRemDist = GetCollisionDistance(extendingCorridors[0].position + rayOffset, dir);

            // Determine whether a diagonal wall is next to it
            for (int i = 0; i < extendingCorridors.Count; i++)
            {
                // The outer end of the corridor, first for a left turn and last for a right turn,
                // also collects the pieces near the new arm's width.
                if (i == 0)
                {
                    if (turn == PathSide.Left)
                    {
                        nc = ExtendCorridorByAmountAndReturnClose(extendingCorridors[i].position, dir, width + 1f, smallestRemDist);
                    }
                    else
                    {
                        ExtendCorridorByAmount(extendingCorridors[i].position, dir, smallestRemDist);
                    }
                }
                else if (i == (extendingCorridors.Count - 1))
                {
                    if (turn == PathSide.Right)
                    {
                        nc = ExtendCorridorByAmountAndReturnClose(extendingCorridors[i].position, dir, width + 1f, smallestRemDist);
                    }
                    else
                    {
                        ExtendCorridorByAmount(extendingCorridors[i].position, dir, smallestRemDist);
                    }
                }
                else
                {
                    ExtendCorridorByAmount(extendingCorridors[i].position, dir, smallestRemDist);
                }
            }

            // With no close pieces, the current extendingCorridors stay in place for the next
            // turn.
            if (nc.Length == 0)
                return;

            extendingCorridors.Clear();

            string debugTemp = string.Empty;
            for (int x = 0; x < nc.Length; x++)
            {
                debugTemp += nc[x].transform.position + ", ";
            }

            if (turn == PathSide.Left)
            {
                for (int x = 0; x < nc.Length; x++)
                {
                    extendingCorridors.Add(nc[x]);
                }
            }
            else
            {
                // Added in reverse on a right turn so the list keeps the same left-to-right order
                // relative to the new direction as for a left turn.
                for (int x = nc.Length - 1; x >= 0; x--)
                {
                    extendingCorridors.Add(nc[x]);
                }
            }
        }

        // Ordered variants of pool-and-place code
        void PlaceWallPiece(PathSide i)
        {
            wallPool[(int)i, wallIndex[(int)i]].PlacePath(placements[(int)i]);
            wallPool[(int)i, wallIndex[(int)i]].SetLightColours(curColour);
            wallPool[(int)i, wallIndex[(int)i]].transform.parent = pathHolders[(int)i];
            pathQ[(int)i].Enqueue(wallPool[(int)i, wallIndex[(int)i]].gameObject);
            placements[(int)i] = wallPool[(int)i, wallIndex[(int)i]].GetNextPoint();
            // The pool is a ring of 150 per side; each placement after the 150th reuses the oldest
            // wall, whether or not it has been turned off.
            wallIndex[(int)i] = (wallIndex[(int)i] + 1) % wallPool.GetLength(1);
        }

        void PlaceInnerPiece(PathSide i)
        {
            innerCornerPool[(int)i, innerCornerIndex[(int)i]].PlacePath(placements[(int)i]);
            innerCornerPool[(int)i, innerCornerIndex[(int)i]].SetLightColours(curColour);
            innerCornerPool[(int)i, innerCornerIndex[(int)i]].transform.parent = pathHolders[(int)i];
            pathQ[(int)i].Enqueue(innerCornerPool[(int)i, innerCornerIndex[(int)i]].gameObject);
            placements[(int)i] = innerCornerPool[(int)i, innerCornerIndex[(int)i]].GetNextPoint();
            innerCornerIndex[(int)i] = (innerCornerIndex[(int)i] + 1) % innerCornerPool.GetLength(1);
        }
        void PlaceOuterPiece(PathSide i)
        {
            outerCornerPool[(int)i, outerCornerIndex[(int)i]].PlacePath(placements[(int)i]);
            outerCornerPool[(int)i, outerCornerIndex[(int)i]].SetLightColours(curColour);
            outerCornerPool[(int)i, outerCornerIndex[(int)i]].transform.parent = pathHolders[(int)i];
            pathQ[(int)i].Enqueue(outerCornerPool[(int)i, outerCornerIndex[(int)i]].gameObject);
            placements[(int)i] = outerCornerPool[(int)i, outerCornerIndex[(int)i]].GetNextPoint();
            outerCornerIndex[(int)i] = (outerCornerIndex[(int)i] + 1) % outerCornerPool.GetLength(1);
        }

        // Update is called once per frame
        void Update()
        {
            if (!updating)
                return;

            if (corridorTurnQ != null && corridorPathQ != null && corridorWidthQ != null)
            {
                if (corridorTurnQ.Count > 0 && corridorPathQ.Count > 0 && corridorWidthQ.Count > 0)
                {
                    // Only one queued turn's corridors are built per frame, which spreads the
                    // raycast work across frames.
                    PathSide turn = corridorTurnQ.Dequeue();
                    DiagonalDir dir = corridorPathQ.Dequeue();
                    float width = corridorWidthQ.Dequeue();

                    UpdateCorridors(turn, dir, width);
                }
            }

            for (int i = 0; i < 2; i++)
            {
                // Pieces leave each side's queue in placement order, so removal stops at the first
                // piece still within 50 units.
                while(pathQ[i].Count > 0 && Vector3.Distance(((GameObject)pathQ[i].Peek()).transform.position, player.position) > 50f)
                {
                    GameObject remove = (GameObject)pathQ[i].Dequeue();
                    remove.GetComponent<pathSegment>().TurnOffPath();
                }

                // SelectNextPiece builds both sides at once, so this runs until the side being
                // checked has its next attach point at least 50 units from the player.
                while (Vector3.Distance(placements[i].position, player.position) < 50f)
                {
                    SelectNextPiece();
                }
            }
        }
    }
}
