/*
 * Describes one obstacle variant by its animation clip name, rotation range and transition flag.
 * SetMaterial gives one material to every direct child that has a Renderer.
 */
using UnityEngine;

namespace DynamicDash
{
    public class obstacle : MonoBehaviour
    {
        public void SetMaterial(Material obstacleMat)
        {
            for(int m = 0; m < this.transform.childCount; m++)
            {
                if (this.transform.GetChild(m).GetComponent<Renderer>() != null)
                {
                    this.transform.GetChild(m).GetComponent<Renderer>().material = obstacleMat;
                }
            }
        }

        public string animName;

        public int minRot;
        public int maxRot;

        public bool isTransition;
    }
}
