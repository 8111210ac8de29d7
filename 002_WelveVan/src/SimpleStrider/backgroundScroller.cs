using System;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleStrider
{
    /// <summary>
    /// This component handles the background layers of scenery, the road lines,
    /// the cloud layer in the background, the sign that displays the distance travelled,
    /// the light on the sign, the star streak in the sky, and scrolling the whole thing for the
    /// player.
    /// </summary>
    public class backgroundScroller : MonoBehaviour
    {
        /// <summary>
        /// Found in Awake on the object named "Main Camera"; goalAmt is read from it for road line
        /// spacing, so that object must carry a game component.
        /// </summary>
        private game g;
        private Transform camSpot;

        /// <summary>
        /// This array contains the scenery layers in the background that scroll with parallax.
        /// </summary>
        public Transform[] layers;

        /// <summary>
        /// How quickly each layer scrolls relative to the camera.
        /// </summary>
        public float[] scrollFactors;

        public int timeOfDay;

        /// <summary>
        /// This is the background layer of clouds. It is
        /// constantly moving away from the camera - once a cloud gets
        /// too far out of frame on the left, it jumps to the right.
        /// </summary>
        public Transform cloudLayer;

        public SpriteRenderer[] others;

        /// <summary>
        /// This points to the sign that lets the player know their distance.
        /// It is moved ahead of the character every tenth recycled road line.
        /// </summary>
        private Transform trackSign;

        /// <summary>
        /// This TextMesh displays the distance count on the sign.
        /// </summary>
        private TextMesh trackText;

        /// <summary>
        /// The light on the sign. It is active only once the sign is at or behind the camera.
        /// </summary>
        private GameObject trackLight;

        /// <summary>
        /// The number shown in the Track Text. It goes up each time a road line is recycled.
        /// </summary>
        private int roadLineTracker;

        /// <summary>
        /// This array contains all of the road lines. Once one falls behind the camera,
        /// it is moved ahead by the length of the whole set.
        /// </summary>
        private Transform[] roadLines;

        public GameObject[] skyObjects = new GameObject[3];

        /// <summary>
        /// The star streak that falls across the sky once the camera is far enough along.
        /// </summary>
        private Transform streak;

        /// <summary>
        /// Gets the camera, then gets the game component of the camera.
        ///
        /// Also goes through all the roadlines and gives them X positions spaced by the
        /// goal amount. Then finds the track sign with its text and light, and the star streak.
        /// </summary>
        void Awake()
        {
            // A lookup by name, so renaming the camera object in the scene breaks every later use
            // of camSpot and g.
            camSpot = GameObject.Find("Main Camera").transform;
            g = camSpot.gameObject.GetComponent<game>();

            // FIRST, let's load up all the track lines!
            Transform r_temp = transform.Find("RoadLines");
            roadLines = new Transform[r_temp.childCount];
            for (int i = 0; i < r_temp.childCount; i++)
            {
                // Grab them and give all of them an initial appropriate position.
                roadLines[i] = r_temp.GetChild(i);
                // Line i sits at i * goalAmt, so with goalAmt 7 and 5 lines they start at x 0, 7,
                // 14, 21, 28; the recycle step in Update relies on this even spacing.
                roadLines[i].position = new Vector3(i * g.goalAmt, roadLines[i].position.y, roadLines[i].position.z);
            }
            // The tracker starts at the line count, so the first recycled line is numbered one
            // past the last placed line.
            roadLineTracker = roadLines.Length;

            // Now getting the Sign transform from the scene!
            trackSign = GameObject.Find("TrackerSign").transform;
            trackText = trackSign.Find("TrackText").gameObject.GetComponent<TextMesh>();
            trackLight = trackSign.Find("Distance_Sign_Light").gameObject;

            streak = GameObject.Find("Star_Streak_Rainbow").transform;
        }

        /// <summary>
        /// Loop through the layers that need to scroll. Translate them away
        /// from the player by the amount times their scroll factor.
        ///
        /// Then loop through each element of the layer, and if it's outside
        /// the range of -27.6 to -27.6 + 82.8 around the camera and thus not visible,
        /// translate it to the other side.
        /// </summary>
        /// <param name="amt">The amount to scroll the layers by.</param>
        public void ScrollAmount(float amt)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                // A layer with scroll factor 0 stays put and one with 1 moves the full amount;
                // scrollFactors must be at least as long as layers or this indexes out of range.
                layers[i].Translate(Vector3.right * -amt * scrollFactors[i]);

                // Flip the elements if they go too far away.
                for (int c = 0; c < layers[i].childCount; c++)
                {
                    Transform cloud = layers[i].GetChild(c);
                    if (cloud.transform.position.x < camSpot.position.x - 27.6f)
                    {
                        // 13.8 * 6 is 82.8, the span between the two bounds, which
                        // assumes each layer holds six tiles 13.8 apart so a jump lands just inside
                        // the far end.
                        cloud.transform.Translate(Vector3.right * (13.8f * 6));
                    }
                    // Checked after the left wrap, so a child moved right on this pass is tested
                    // again against the right bound.
                    if (cloud.transform.position.x > (camSpot.position.x - 27.6f + (13.8f * 6)))
                    {
                        cloud.transform.Translate(Vector3.right * (-13.8f * 6));
                    }
                }
            }
        }

        /// <summary>
        /// Reset the roadLines and the trackSign to their initial state.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < roadLines.Length; i++)
            {
                roadLines[i].position = new Vector3(i * g.goalAmt, roadLines[i].position.y, roadLines[i].position.z);
            }
            roadLineTracker = roadLines.Length;
            // x -50 puts the sign well behind the start so its light comes on and it stays out of
            // view until the next tenth line places it.
            trackSign.transform.position = new Vector3(-50, trackSign.position.y, trackSign.position.z);
        }

        /// <summary>
        /// Moves the star streak, or hides it while the camera is not yet far enough along;
        /// moves the clouds every frame and wraps them when they get too far behind;
        /// toggles the track sign light; and recycles the roadlines once they pass the
        /// camera, updating the sign every tenth one.
        /// </summary>
        private void Update()
        {
            // Drop the streak down the sky, and put it back up top once it's low enough.
            if (camSpot.position.x > 20)
            {
                streak.Translate(Vector3.down * Time.deltaTime * 50, Space.Self);
                if (streak.localPosition.y < -20)
                {
                    // The respawn point is random within the top band, so the streak does not
                    // repeat the same path.
                    streak.localPosition = new Vector3(UnityEngine.Random.Range(0f, 30f), UnityEngine.Random.Range(20f, 30f), streak.localPosition.z);
                }
            }
            else
            {
                // Only hidden here; nothing shown turns it back on, so after going inactive the
                // streak stays off.
                streak.gameObject.SetActive(false);
            }

            // Move the cloud layer, and reset their X positions if they're too far away.
            cloudLayer.Translate(Vector3.left * Time.deltaTime);
            for (int i = 0; i < cloudLayer.childCount; i++)
            {
                Transform cloud = cloudLayer.GetChild(i);
                // Clouds wrap at 15 behind the camera and jump 30 right, which assumes the cloud
                // row spans about 30 units.
                if (cloud.transform.position.x < camSpot.position.x - 15)
                {
                    cloud.Translate(Vector3.right * 30);
                }
            }

            // Flip the track light - gets lit ONLY once the sign is at or behind the camera.
            if (trackSign.position.x > camSpot.position.x && trackLight.activeSelf)
            {
                // Checking activeSelf first means SetActive runs only when the state must change,
                // not every frame.
                trackLight.SetActive(false);
            }
            else if (trackSign.position.x <= camSpot.position.x && trackLight.activeSelf == false)
            {
                trackLight.SetActive(true);
            }

            // Loop through all the lines.
            for (int i = 0; i < roadLines.Length; i++)
            {
                // Find the ones that are too far behind, and move them ahead by the length of the whole set.
                if (roadLines[i].position.x < camSpot.position.x - 15)
                {
                    // Moving by goalAmt times the line count puts the line right after the current
                    // last one, keeping the even spacing set in Awake.
                    roadLines[i].Translate(Vector3.right * (g.goalAmt * roadLines.Length), Space.World);

                    // Update the sign every tenth line.
                    if (roadLineTracker % 10 == 0)
                    {
                        // The sign goes 5 units past the recycled line; the shown number is the
                        // tracker value before it is incremented.
                        trackSign.position = new Vector3(roadLines[i].position.x + 5, trackSign.position.y, trackSign.position.z);
                        trackText.text = string.Empty + roadLineTracker;
                    }
                    roadLineTracker++;
                }
            }
        }
    }
}
