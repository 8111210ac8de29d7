using UnityEngine;

namespace GalacticGateways {
// Sets up the child obstacles, moves them down
// and moves them forwards again when they go past the player
public class obstacleController : MonoBehaviour
{
    gameMain gm;
 
    void Start()
    {
        gm = GameObject.Find("Main Camera").GetComponent<gameMain>();

        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i).transform;
            child.gameObject.GetComponent<obstacle>().Setup(-1, 0);
        }
    }

    void Update()
    {
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i).transform;
            child.Translate(Vector3.down * Time.deltaTime * gm.speed);
            // Once a child falls 15 units below the world origin it wraps 120 units up and is set
            // up again, and every wrap makes the shared speed 1% faster.
            if (child.transform.position.y < -15) {
                gm.speed *= 1.01f;
                child.Translate(Vector3.up * 120);
                child.gameObject.GetComponent<obstacle>().Setup(-1, 0);
            }
        }
    }
}
}
