using UnityEngine;

public class FollowMapObject : MonoBehaviour
{

    [SerializeField]
    private GameObject objectToFollow;
    [SerializeField]
    private Vector3 followVector;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Following is on only when followVector.x is exactly 1. Only the x position is copied; y
        // and z stay as they are.
        if (followVector.x == 1)
        {
            transform.position = new Vector3(objectToFollow.transform.position.x, transform.position.y, transform.position.z);
        }
    }
}
