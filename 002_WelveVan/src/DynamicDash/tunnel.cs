/*
 * Describes a tunnel piece: the ordered navigation points a rider follows, a model to recolour,
 * and child obstacle and ticket spawners. Initialize rewinds the animation, passes a rotation
 * through each obstacle in turn, places tickets at the resulting angles and returns the final
 * rotation. ActivateAnimations starts its own animation and the obstacles' at a given speed.
 */
using UnityEngine;
using TALNETRO;

namespace DynamicDash
{
    public class tunnel : MonoBehaviour
    {
        Transform[] points;
        public Animation anim;
        public string animationName = string.Empty;

        ticketSpawn[] tickets;
        obstacleSpawn[] obstacles;
        Renderer tunnelRender;

        void Awake()
        {
            // Points are looked up as "Point 1" to "Point N", with N the child count, so they must
            // be named consecutively.
            Transform nav = transform.Find("Navigation").transform;
            points = new Transform[nav.childCount];
            for (int i = 0; i < nav.childCount; i++)
            {
                points[i] = nav.Find("Point " + (i + 1)).transform;
            }

            tickets = GetComponentsInChildren<ticketSpawn>();
            obstacles = GetComponentsInChildren<obstacleSpawn>();

            tunnelRender = transform.Find("Model").GetComponent<Renderer>();
        }

        public float Initialize(int obstacleOdds, float tunnelRot, float ticketOdds, Material tunnelMat, Material obstacleMat, bool forceIris, Material irisMat)
        {
            // Play, Rewind, Sample, Stop shows the first frame and leaves the animation stopped.
            if (anim != null)
            {
                anim.Play(animationName);
                anim.Rewind(animationName);
                anim.Sample();
                anim.Stop();
            }

            tunnelRender.material = tunnelMat;

            float difference = tunnelRot;
			bool debuggingAdjustmentsForTut = false;
            // Each obstacle gets the rotation returned by the one before it, and the last value is
            // the piece's result.
            for (int i = 0; i < obstacles.Length; i++)
            {
                if (debuggingAdjustmentsForTut) {
                    difference = obstacles[i].Activate(0, difference, obstacleMat, forceIris, irisMat);
                } else {
                    
					// In the tutorial, once an obstacle changes the rotation, every later obstacle
					// is activated with odds 0.
					if (SceneManager.Instance.CheckTutorial ()) {
						float differenceTut = obstacles [i].Activate (obstacleOdds, difference, obstacleMat, forceIris, irisMat);
						if (difference != differenceTut) {
							debuggingAdjustmentsForTut = true;
						}
						difference = differenceTut;
					} else {
						difference = obstacles[i].Activate(obstacleOdds, difference, obstacleMat, forceIris, irisMat);
					}
                }
                
                // Only obstacles with a matching ticket index get a ticket.
                if (i < tickets.Length)
                {
                    // Ranges over 0 to 9, so ticketOdds 4 spawns a ticket about 40% of the time.
                    int shouldSpawnTicket = Random.Range(0, 10);
                    if (shouldSpawnTicket < ticketOdds)
                    {
                        tickets[i].Activate();
                        // The ticket is rolled to the rotation reached after this obstacle.
                        tickets[i].RotateAmt(difference);
                    }
                    else {
                        tickets[i].Deactivate();
                    }
                }
            }

            return difference;
        }

        public void ActivateAnimations(float animSpeed = 1)
        {
            if (anim != null)
            {
                anim[animationName].speed = animSpeed;
                anim.Play(animationName);
            }

            for (int i = 0; i < obstacles.Length; i++)
            {
                obstacles[i].ActivateAnimations(animSpeed);
            }
        }

        public int GetNumberOfIndices()
        {
            return points.Length;
        }

        public Transform GetTransformAtIndex(int index)
        {
            return points[index];
        }
    }
}
