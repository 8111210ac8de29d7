/*
 * Moves its object along a track by distance. SetupTrack must come first: it places the object on
 * point 0 and enables movement. Each AdvanceAmount then walks forward segment by segment from the
 * current position, optionally turns the object toward a point 2.5 units further on, and returns
 * false once a non-looping track is finished or the mover is disengaged.
 */
using UnityEngine;

namespace WelveVan {
    public class trackMover : MonoBehaviour
    {
        track t;
        public bool looping;
        public enum ROTATION_MODE
        {
            NONE, LOOK_AT_NEXT
        }
        ROTATION_MODE rotMode;
        /// <summary>
        /// Index of the point that starts the segment the object is on.
        /// </summary>
        int currentIndex;
        bool initialized;
        bool finishedTrack;

        /// <summary>
        /// Up vector passed to LookAt, taken from the start point of the segment where the latest
        /// lookup ended.
        /// </summary>
        Vector3 normalForLookat = Vector3.zero;

        public void SetupTrack(track setTo, ROTATION_MODE rot = ROTATION_MODE.NONE)
        {

            t = setTo;
            transform.position = t.GetPointAtIndex(0);
            rotMode = rot;
            currentIndex = 0;
            initialized = true;
            finishedTrack = false;
            

        }
        public void Disengage()
        {
            initialized = false;
        }
        public bool AdvanceAmount(float amt)
        {
            if(!initialized)
            {
                return false;
            }
            Vector3 newPos = GetPointAheadOnLine(amt, currentIndex);

            transform.position = newPos;

            if(rotMode == ROTATION_MODE.LOOK_AT_NEXT)
            {
                // The look-ahead uses update = false, so it neither changes currentIndex nor ends
                // the track. It does replace normalForLookat with the normal at its own end point.
                Vector3 pointForLook = GetPointAheadOnLine(2.5f, currentIndex, false);

                transform.LookAt(pointForLook, normalForLookat);


            }


            return !finishedTrack;

        }


        /// <summary>
        /// On the current segment, movement starts from the object's position; on a later segment
        /// it starts from that segment's first point. If the segment is too short, the leftover
        /// distance carries into the next one. For example, with 3 units to the next point and a
        /// distance of 5, the result is 2 units along the following segment.
        /// </summary>
        Vector3 GetPointAheadOnLine(float distance, int index, bool update = true)
        {
            Vector3 start;
            if (currentIndex == index)
            {
                start = transform.position;
            }
            else
            {
                if(update)
                {
                    currentIndex = index;
                }
                start = t.GetPointAtIndex(index);
            }
            
            Vector3 next = t.GetPointAtIndex(index + 1);

            //if there is enough distance to move to the next point
            if(Vector3.Distance(next, start) > distance)
            {
                
                Vector3 dif = (next - start);
                // Only reached when the segment is longer than the distance, so its length is
                // nonzero. An exact fit goes to the else branch with a remainder of 0.
                dif = (dif / Vector3.Magnitude(dif)) * distance;

                normalForLookat = t.GetNormalAtIndex(index);

                return start + dif;

            }
            //if there is NOT
            else
            {
                //Advance remaining distance and next index

                float remainder = distance - Vector3.Distance(next, start);
                // A next segment exists only if point index + 2 exists.
                if(index + 2 < t.GetNumberOfPoints())
                {
                    return GetPointAheadOnLine(remainder, index + 1, update);
                }
                else
                {
                    if(looping)
                    {
                        // Looping continues from point 0 with the leftover distance. The stretch
                        // from the last point back to point 0 isn't walked.
                        return GetPointAheadOnLine(remainder, 0, update);
                    }
                    else
                    {
                        // Only a real move marks the track finished. The result is clamped to the
                        // last point along with its normal.
                        if(update)
                        {
                            finishedTrack = true;
                        }
                        
                        normalForLookat = t.GetNormalAtIndex(t.GetNumberOfPoints()-1);
                        return t.GetPointAtIndex(t.GetNumberOfPoints() - 1);
                    }
                }

            }

            
        }


    }
}
