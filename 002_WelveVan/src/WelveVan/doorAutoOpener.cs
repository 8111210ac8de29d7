/*
 * Slides a doorway's two panels apart as the main camera comes within 10 units of this object, and
 * closes them again beyond that. The offset is recomputed from the distance every frame. The
 * panels are found by child name in Start, and reverseDirections swaps the way each one moves.
 */
using UnityEngine;


namespace WelveVan
{
    public class doorAutoOpener : MonoBehaviour
    {
        Transform player;
        Transform leftDoor;
        Transform rightDoor;
        Vector3 startPos;

        public bool reverseDirections = false;

        // Start is called before the first frame update
        void Start()
        {
            player = GameObject.Find("Main Camera").transform;
            leftDoor = transform.Find("Doorway_Left").transform;
            rightDoor = transform.Find("Doorway_Right").transform;
            startPos = leftDoor.localPosition;
        }

        // Update is called once per frame
        void Update()
        {
            if (Vector3.Distance(player.position, transform.position) > 10f)
            {
                leftDoor.localPosition = startPos;
                rightDoor.localPosition = startPos;
            }
            else
            {
                // The opening grows linearly as the camera nears: a distance of 10 gives 0, a
                // distance of 5 gives 2, and a distance of 0 gives 4 units along local x.
                float moveAmount = Vector3.Distance(player.position, transform.position) / 10f;
                moveAmount = (4.0f - (moveAmount * 4.0f));
                if (reverseDirections)
                {
                    leftDoor.localPosition = startPos + Vector3.right * moveAmount;
                    rightDoor.localPosition = startPos + Vector3.right * -moveAmount;
                }
                else
                {
                    leftDoor.localPosition = startPos + Vector3.right * -moveAmount;
                    rightDoor.localPosition = startPos + Vector3.right * moveAmount;
                }
            }

        }
    }
}
