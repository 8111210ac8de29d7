using UnityEngine;

namespace ChronoCombine
{
    /// <summary>
    /// Plays the shimmer animation at a random 10 to 15 second interval, so multiple instances fall
    /// out of sync.
    /// </summary>
    public class shimmerScript : MonoBehaviour
    {

        Animator myAnim;
        float animCD;

        // Start is called before the first frame update
        void Start()
        {
            animCD = Random.Range(10f, 15f);
            myAnim = GetComponent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            animCD -= Time.deltaTime;
            if (animCD < 0f)
            {
                animCD = Random.Range(10f, 15f);
                myAnim.Play("ShimmerAnimation");
            }
        }
    }
}
