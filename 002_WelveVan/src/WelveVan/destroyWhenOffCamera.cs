using UnityEngine;


namespace WelveVan
{
    /// <summary>
    /// Destroys debris once it passes behind the camera on z, falls below -100, or lives more than
    /// 5 seconds.
    /// </summary>
    public class destroyWhenOffCamera : MonoBehaviour
    {
        float lifeTime;

        GameObject playerRef;

        // Start is called before the first frame update
        void Start()
        {
            playerRef = GameObject.Find("Main Camera");
        }



        // Update is called once per frame
        void Update()
        {
            // Dividing by timeScale measures unscaled time, so slow motion does not extend the
            // lifetime. A timeScale of 0 would divide by zero.
            lifeTime += Time.deltaTime / Time.timeScale;
            if(transform.position.z > playerRef.transform.position.z || transform.position.y < -100f || lifeTime > 5f)
            {
                Destroy(gameObject);
            }
        }
    }
}
