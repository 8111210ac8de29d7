/*
 * Treats the children of its object, in child order, as the points of a path. It answers queries
 * on that path: the number of points, the position and up vector at an index, and the summed
 * straight-line length between consecutive points.
 */
using UnityEngine;


namespace WelveVan
{
    public class track : MonoBehaviour
    {
        
        private Transform[] points;
        void Awake()
        {
            points = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                points[i] = transform.GetChild(i);
            }
        }

        public int GetNumberOfPoints()
        {
            return points.Length;
        }

        public float GetTotalDistance()
        {
            float dist = 0;
            // The last point has no successor, so n points give n - 1 segments. An empty or
            // single-point path gives 0.
            for(int i = 0; i < points.Length; i ++)
            {
                if(i+1 < points.Length)
                {
                    dist += Vector3.Distance(points[i].position, points[i + 1].position);
                }
            }
            return dist;
        }

        public Vector3 GetPointAtIndex(int i)
        {
            return points[i].position;
        }

        public Vector3 GetNormalAtIndex(int i)
        {
            return points[i].up;
        }
    }
}
