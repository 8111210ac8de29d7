/*
 * Keeps a ring of five tunnel pieces laid end to end and moves this rider object along their
 * navigation points. MoveAlongLine walks segment by segment; when it runs off the end of a piece
 * it switches to the next piece in the ring and re-places another piece at the far end of the
 * chain, so the track never runs out. Each placed piece gets a random roll in 45-degree steps and
 * contents chosen by distance tier, using the rotation returned by the piece before it.
 * totalDistance lives here but is advanced by the player, and SetColour stores the colour and
 * transition flag used by the next pieces placed.
 */
using UnityEngine;
using TALNETRO;

namespace DynamicDash
{
    public class railSystem : MonoBehaviour
    {
        /// <summary>
        /// Ring of five pieces; every index into it is wrapped by the ring length.
        /// </summary>
        tunnelSpawn[] tunnelQueue = new tunnelSpawn[5];
        /// <summary>
        /// Public and advanced by the player each frame; the distance tiers in SelectTunnelWithOdds
        /// read it.
        /// </summary>
        public float totalDistance = 0;
        /// <summary>
        /// Rotation returned by the last placed piece, fed into the next placement so consecutive
        /// pieces are chosen relative to each other.
        /// </summary>
        float prevTunnelRot = 0;
        /// <summary>
        /// tunnelIndex is the piece being ridden and navIndex the point on it that the rider last
        /// passed.
        /// </summary>
        int tunnelIndex = 0;
        int navIndex = 0;
        /// <summary>
        /// Overwritten by the player in Awake; MoveAlongLine divides by it to scale animation
        /// speed.
        /// </summary>
        public float startSpeed = 40;
        public GameObject tunnelObject;
        public Material[] tunnelMaterials = new Material[5];
        public Material[] obstacleMaterials = new Material[5];
        public Material[] irisMaterials = new Material[5];
        int colourIndex = 0;
        bool spawnIrisNext = false;
        /// <summary>
        /// Set by the first layout in Start so the first ResetTrack call skips laying out the fresh
        /// track again; that call clears it.
        /// </summary>
        bool isFirst = false;

        /// <summary>
        /// Start lays out the track and sets isFirst, so the first restart neither zeroes the
        /// counters nor relays, it only clears isFirst. Every later call zeroes distance and
        /// indices, returns the rider to the origin and relays all five pieces.
        /// </summary>
        public void ResetTrack()
        {
            if (!isFirst)
            {
                totalDistance = 0;
                navIndex = 0;
                tunnelIndex = 0;
                transform.position = Vector3.zero;
            }

            InitialSetup();
        }

        void InitialSetup(bool setFirst = false)
        {
            if (isFirst)
            {
                isFirst = false;
                return;
            }
            else if (setFirst)
            {
                isFirst = true;
            }

            // Each piece starts at the last navigation point of the one before it; piece 0 starts
            // at the rider itself.
            for (int i = 0; i < 5; i++)
            {
                Transform prevTransform;
                if (i == 0)
                {
                    prevTransform = transform;
                }
                else {
                    prevTransform = tunnelQueue[i - 1].GetTransformAtIndex(tunnelQueue[i - 1].GetNumberOfIndices() - 1);
                }
                tunnelQueue[i].transform.position = prevTransform.position;
                tunnelQueue[i].transform.rotation = prevTransform.rotation;
                // Random.Range with ints excludes 8, so the roll is one of 0, 45, ..., 315
                // degrees; the tutorial always uses 0.
                float rotationOffset = Random.Range(0, 8) * 45;
                if (SceneManager.Instance.CheckTutorial())
                {
                    rotationOffset = 0;
                }
                tunnelQueue[i].transform.Rotate(Vector3.forward * rotationOffset);

                prevTunnelRot = SelectTunnelWithOdds(i, rotationOffset);
            }

            // Moves the rider by the straight-line distance from it to the end of piece 0:
            // dividing by deltaTime here cancels the multiply inside MoveAlongLine, and the guard
            // avoids dividing by zero.
            float timeToWin = Vector3.Distance(tunnelQueue[0].GetTransformAtIndex(
                        tunnelQueue[0].GetNumberOfIndices() - 1).position, transform.position);
            if (Time.deltaTime > 0)
            {
                MoveAlongLine(timeToWin / Time.deltaTime);
            }
        }

        void Start()
        {
            for (int i = 0; i < 5; i++)
            {
                // Each piece is a fresh instance of the prefab, starting with the first colour
                // set.
                tunnelQueue[i] = (Instantiate(tunnelObject)).GetComponent<tunnelSpawn>();
                tunnelQueue[i].SetTunnelMaterials(tunnelMaterials[0], obstacleMaterials[0], irisMaterials[0]);
            }

            InitialSetup(true);
        }

        public void SetColour(int index, bool transition)
        {
            colourIndex = index;
            spawnIrisNext = transition;
        }

        /// <summary>
        /// Applies the current colour, then picks contents by distance tier: the first and third
        /// arguments rise through 0/2, 2/4, 4/6, 6/7, 8/8 and 10/10, and the last switches from 0
        /// to 1 at 2000 and to 2 at 3000. At 150 units the call is (4, prevTunnelRot -
        /// rotationOffset, 6, ...).
        /// </summary>
        float SelectTunnelWithOdds(int index, float rotationOffset)
        {
            tunnelQueue[index].SetTunnelMaterials(tunnelMaterials[colourIndex], obstacleMaterials[colourIndex], irisMaterials[colourIndex]);
            float newTunnelRot = 0;

            if (totalDistance < 50)
            {
            	// Under 50 units in the tutorial only the fourth piece (index 3) gets a nonzero
            	// first argument, and the returned rotation is replaced by 0 whatever the
            	// selection gave.
            	if (SceneManager.Instance.CheckTutorial ()) {
					if (index == 3) {
						newTunnelRot = tunnelQueue[index].SelectRandomTunnel (10, 0, 0, spawnIrisNext, 0);
					} else {
						newTunnelRot = tunnelQueue [index].SelectRandomTunnel (0, 0, 0, spawnIrisNext, 0);
					}
                    newTunnelRot = 0;
            	} else {
					// Subtracting this piece's roll expresses the previous rotation in the new
					// piece's frame.
					newTunnelRot = tunnelQueue [index].SelectRandomTunnel (0, prevTunnelRot - rotationOffset, 2, spawnIrisNext, 0);
            	}
            }
            else if (totalDistance < 100)
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(2, prevTunnelRot - rotationOffset, 4, spawnIrisNext, 0);
            }
            else if (totalDistance < 200)
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(4, prevTunnelRot - rotationOffset, 6, spawnIrisNext, 0);
            }
            else if (totalDistance < 400)
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(6, prevTunnelRot - rotationOffset, 7, spawnIrisNext, 0);
            }
            else if (totalDistance < 600)
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(8, prevTunnelRot - rotationOffset, 8, spawnIrisNext, 0);
            }
            else if (totalDistance < 2000)
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(10, prevTunnelRot - rotationOffset, 10, spawnIrisNext, 0);
            }else if (totalDistance < 3000)
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(10, prevTunnelRot - rotationOffset, 10, spawnIrisNext, 1);
            }
            else
            {
                newTunnelRot = tunnelQueue[index].SelectRandomTunnel(10, prevTunnelRot - rotationOffset, 10, spawnIrisNext, 2);
            }

            // The transition flag is consumed by the first piece placed after SetColour.
            if (spawnIrisNext)
            {
                spawnIrisNext = false;
            }

            return newTunnelRot;
        }

        /// <summary>
        /// Called with tunnelIndex + 2: entering piece 3 passes 5, which wraps to 0, and piece 1 is
        /// moved onto the end of piece 0. Pieces 3, 4 and 0 stay ahead, while piece 2, just left,
        /// stays behind.
        /// </summary>
        void SpawnNewTunnel(int indexToSpawn)
        {
            int newIndex = indexToSpawn;
            while (newIndex < 0)
            {
                newIndex += tunnelQueue.Length;
            }
            while (newIndex >= tunnelQueue.Length)
            {
                newIndex -= tunnelQueue.Length;
            }

            int nextTunnelIndex = newIndex + 1;
            while (nextTunnelIndex >= tunnelQueue.Length)
            {
                nextTunnelIndex -= tunnelQueue.Length;
            }

            Transform prevTransform = tunnelQueue[newIndex].GetTransformAtIndex(tunnelQueue[newIndex].GetNumberOfIndices() - 1);

            tunnelQueue[nextTunnelIndex].transform.position = prevTransform.position;
            tunnelQueue[nextTunnelIndex].transform.rotation = prevTransform.rotation;
            float rotationOffset = Random.Range(0, 8) * 45;
            tunnelQueue[nextTunnelIndex].transform.Rotate(Vector3.forward * rotationOffset);

            prevTunnelRot = SelectTunnelWithOdds(nextTunnelIndex, rotationOffset);
        }

        /// <summary>
        /// Walks segments recursively until the distance fits, starting from the rider's own
        /// position when asked about its current segment. Asking for 25 with 10 left on this
        /// segment recurses with 15 on the next, moving to the next piece (or piece 0 after the
        /// last) when a piece runs out.
        /// </summary>
        Vector3 GetPointAheadOnLine(float distance, int curTunnel, int curNav)
        {
            Transform startTransform;
            if (navIndex == curNav && curTunnel == tunnelIndex)
            {
                startTransform = transform;
            }
            else
            {
                startTransform = tunnelQueue[curTunnel].GetTransformAtIndex(curNav);
            }
            Transform nextTransform = tunnelQueue[curTunnel].GetTransformAtIndex(curNav + 1);

            float segmentDistance = Vector3.Distance(nextTransform.position, startTransform.position);
            if (segmentDistance > distance)
            {
                Vector3 finalPoint = nextTransform.position - startTransform.position;
                finalPoint = (finalPoint / Vector3.Magnitude(finalPoint)) * distance;
                return startTransform.position + finalPoint;
            }

            float newDistance = distance - segmentDistance;
            // curNav + 2 below the point count means this piece has another segment after this
            // one.
            if (curNav + 2 < tunnelQueue[curTunnel].GetNumberOfIndices())
            {
                return GetPointAheadOnLine(newDistance, curTunnel, curNav + 1);
            }

            if (curTunnel + 1 == tunnelQueue.Length)
            {
                return GetPointAheadOnLine(newDistance, 0, 0);
            }

            return GetPointAheadOnLine(newDistance, curTunnel + 1, 0);
        }

        /// <summary>
        /// Moves speed × deltaTime along the current segment's direction. Overshooting the last
        /// point of a piece switches to the next piece, starts its animations at speed / startSpeed
        /// (45 / 30 = 1.5), recurses with the leftover, then re-places a piece ahead. Overshooting
        /// an inner point steps to the next point and recurses.
        /// </summary>
        public void MoveAlongLine(float speed)
        {
            float movementOffset = speed * Time.deltaTime;

            Transform nextTransform = tunnelQueue[tunnelIndex].GetTransformAtIndex(navIndex + 1);
            Transform lastTransform = tunnelQueue[tunnelIndex].GetTransformAtIndex(navIndex);

            Vector3 movementVector = nextTransform.position - lastTransform.position;
            movementVector = (movementVector / Vector3.Magnitude(movementVector)) * movementOffset;

            float distance = Vector3.Distance(transform.position, nextTransform.position);
            if (distance < movementVector.magnitude && (navIndex + 2 >= tunnelQueue[tunnelIndex].GetNumberOfIndices()))
            {
                //Splitting the movement between two tunnel objects.
                float leftoverDistance = movementVector.magnitude - distance;
                tunnelIndex += 1;
                tunnelIndex = tunnelIndex % tunnelQueue.Length;
                tunnelQueue[tunnelIndex].ActivateAnimations(speed / startSpeed);
                navIndex = 0;
                transform.position = tunnelQueue[tunnelIndex].GetTransformAtIndex(navIndex).position;
                MoveAlongLine(leftoverDistance);
                SpawnNewTunnel(tunnelIndex + 2);
            }
            else if (distance < movementVector.magnitude)
            {
                //Splitting the movement between two navigation points.
                float leftoverDistance = movementVector.magnitude - distance;
                navIndex += 1;
                transform.position = tunnelQueue[tunnelIndex].GetTransformAtIndex(navIndex).position;
                MoveAlongLine(leftoverDistance);
            }
            else {
                //Moving to the next point in the straight line.
                transform.Translate(movementVector, Space.World);

                //Determine our direction.
                Vector3 pointToLookAt = GetPointAheadOnLine(25, tunnelIndex, navIndex);
                // Facing a point 25 units ahead turns the rider gradually through bends rather
                // than at each point; transform.up keeps the current roll as the up hint.
                transform.LookAt(pointToLookAt, transform.up);
            }
        }
    }
}
