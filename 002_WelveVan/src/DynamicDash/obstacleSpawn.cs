/*
 * Holds the obstacle variants found among its children and shows at most one of them per Activate
 * call. Awake splits out the transition ("iris") obstacle from the ordinary options. Activate
 * hides everything, then either shows the iris when forced or, with the given odds out of 10,
 * shows a random option frozen at its first frame and rotates the spawn point relative to the
 * previous rotation. activeObstacle connects Activate to ActivateAnimations, which later plays the
 * clip of whatever was chosen.
 */
using UnityEngine;

namespace DynamicDash
{
    public class obstacleSpawn : MonoBehaviour
    {
        /// <summary>
        /// Every child obstacle except the one kept as irisObstacle.
        /// </summary>
        private obstacle[] options;
        private obstacle irisObstacle;
        /// <summary>
        /// Index into options of the visible obstacle, or -1 when none or the iris is shown.
        /// </summary>
        int activeObstacle = -1;
        /// <summary>
        /// Activate restores this before rotating, so rotations are absolute rather than
        /// cumulative.
        /// </summary>
        Quaternion originalRot;

        void Awake()
        {
            obstacle[] allObstacles = this.GetComponentsInChildren<obstacle>();

            // If several children are marked as transitions, the last one found becomes the iris;
            // only that one is left out of options.
            int irisIndex = -1;
            for(int o = 0; o < allObstacles.Length; o++)
            {
                if (allObstacles[o].isTransition)
                {
                    irisObstacle = allObstacles[o];
                    irisIndex = o;
                }
            }

            if (irisIndex == -1)
            {
                options = allObstacles;
            }
            else
            {
                options = new obstacle[allObstacles.Length - 1];
                int currentIndex = 0;
                for(int o = 0; o < allObstacles.Length; o++)
                {
                    if (o == irisIndex) continue;
                    options[currentIndex] = allObstacles[o];
                    currentIndex++;
                }
            }

            originalRot = this.transform.localRotation;

        }

        /// <summary>
        /// Plays the active option's clip at the given speed, if it has an Animation. With no
        /// active option, the iris clip plays at double speed with the gate sound, but only while
        /// the iris is active.
        /// </summary>
        public void ActivateAnimations(float speed = 1.0f)
        {
            if (activeObstacle != -1)
            {
                if ((options[activeObstacle].GetComponent<Animation>() != null))
                {
                    Animation a = options[activeObstacle].GetComponent<Animation>();
                    a[options[activeObstacle].animName].speed = speed;
                    a.Play(options[activeObstacle].animName);
                }
            }
            else if (irisObstacle != null)
            {
                if (irisObstacle.gameObject.activeSelf)
                {
                    AudioManager.Play("DD Gate open FX");
                    Animation a = irisObstacle.GetComponent<Animation>();
                    a[irisObstacle.animName].speed = speed * 2.0f;
                    a.Play(irisObstacle.animName);
                }
            }
        }
        /// <summary>
        /// Returns a rotation built from prevObstacleRotation, or that value unchanged when nothing
        /// is rotated.
        /// </summary>
        public float Activate(int odds, float prevObstacleRotation, Material obstacleMat, bool forceIris, Material irisMat)
        {

            // With an iris present, forcing shows only the iris in irisMat, frozen at its first
            // frame, and leaves the transform unrotated. Forcing without an iris falls through;
            // odds become 0, so every obstacle stays hidden.
            if (forceIris == true)
            {
                if (irisObstacle != null)
                {
                    for (int o = 0; o < options.Length; o++)
                    {
                        options[o].gameObject.SetActive(false);
                    }

                    irisObstacle.gameObject.SetActive(true);
                    irisObstacle.SetMaterial(irisMat);
                    activeObstacle = -1;

                    if ((irisObstacle.GetComponent<Animation>() != null))
                    {
                        // Play, Rewind, Sample and Stop together pose the clip at time 0 without
                        // leaving it running.
                        Animation a = irisObstacle.GetComponent<Animation>();
                        a.Play(irisObstacle.animName);
                        a.Rewind(irisObstacle.animName);
                        a.Sample();
                        a.Stop();
                    }
                    return prevObstacleRotation;
                }
            }

            float newRot = prevObstacleRotation;
            activeObstacle = -1;

            for (int o = 0; o < options.Length; o++)
            {
                options[o].gameObject.SetActive(false);
            }
            if (irisObstacle != null)
            {
                irisObstacle.gameObject.SetActive(false);
            }

            if (forceIris)
            {
                odds = 0;
            }

            if (odds > 0)
            {
                // The integer range 0..9 makes odds n succeed in n of 10 cases; odds 3 succeeds on
                // 0, 1 or 2, and odds 10 or more always succeeds.
                int rand = UnityEngine.Random.Range(0, 10);
                if (rand < odds)
                {
                    rand = UnityEngine.Random.Range(0, options.Length);

                    if (TALNETRO.SceneManager.Instance.CheckTutorial())
                    {
                        // The tutorial always uses option index 2 and a rotation of 45.
                        rand = 2;
                    }

                    activeObstacle = rand;
                    options[rand].gameObject.SetActive(true);

                    // An option named "Iris_Door" keeps its own material.
                    if (options[rand].name == "Iris_Door")
                    {
                    }
                    else
                    {
                        options[rand].SetMaterial(obstacleMat);
                    }

                    if ((options[rand].GetComponent<Animation>() != null))
                    {
                        Animation a = options[rand].GetComponent<Animation>();
                        a.Play(options[rand].animName);
                        a.Rewind(options[rand].animName);
                        a.Sample();
                        a.Stop();
                    }

                    // Example: prev 30, minRot -20, maxRot 40 gives newRot between 10 and 70, and
                    // the return adds (40 - (-20)) / 2 = 30.
                    newRot = UnityEngine.Random.Range(prevObstacleRotation + options[rand].minRot, prevObstacleRotation + options[rand].maxRot);

                    if (TALNETRO.SceneManager.Instance.CheckTutorial())
                    {
                        newRot = 45.0f;
                    }

                    this.transform.localRotation = this.originalRot;
                    this.transform.Rotate(Vector3.forward * newRot);

                    return newRot + ((options[rand].maxRot - options[rand].minRot) / 2.0f);
                }
            }


            return newRot;
        }
    }

}
