/*
 * Holds tuning numbers for a two-legged walker in public fields, grouped into body balance,
 * per-click leg moves and failure thresholds. It declares no methods, so it only stores these
 * values, which Unity shows as serialized fields in the Inspector, where a saved value replaces
 * the default set here.
 */
using UnityEngine;

namespace SimpleStrider
{
    public class bralenixMod : MonoBehaviour
    {

        #region Leg Balance Values
        /// <summary>
        /// By default the upper leg segments use gravity scale 1 while the lower legs, shoes and
        /// head use 3, and every limb part weighs 0.1 against the head's 2.
        /// </summary>
        public float rightLegTopMass = 0.1f;
        public float rightLegTopGravityScale = 1f;
        public float leftLegTopMass = 0.1f;
        public float leftLegTopGravityScale = 1f;
        public float rightLegBottomMass = 0.1f;
        public float rightLegBottomGravityScale = 3f;
        public float leftLegBottomMass = 0.1f;
        public float leftLegBottomGravityScale = 3f;
        public float headMass = 2f;
        public float headAngularDrag = 1000f;
        public float headGravityScale = 3f;
        public float rightShoeMass = 0.1f;
        public float rightShoeGravityScale = 3f;
        public float leftShoeMass = 0.1f;
        public float leftShoeGravityScale = 3f;
        /// <summary>
        /// Each down offset, -0.5, sits lower than its matching up offset, -0.3.
        /// </summary>
        public float rightLegUpYOffset = -0.3f;
        public float rightLegDownYOffset = -0.5f;
        public float leftLegUpYOffset = -0.3f;
        public float leftLegDownYOffset = -0.5f;
        public float startMinVelocity = 5f;
        public float maxMinVelocity = 13f;
        public float velocityIncreasePerSecond = 0.5f;
        public float headForceAddToMakeSpeedFactor = 3000f;
        public float headForceDecreasePerSecond = 50f;
        public float headAngleCorrectionalTorqueFactor = 500f;
        public float legSpeedIncreaseRate = 1f;
        #endregion

        #region Moves
        /// <summary>
        /// First and odd clicks share one pattern, right leg forward and left leg backward, and
        /// differ only in some speeds; even clicks mirror it with the legs swapped, and every
        /// forward top section speed is negative while every backward one is positive.
        /// </summary>
        public float firstClickRightLegForwardTopSectionSpeed = -90f;
        public float firstClickRightLegForwardTopSectionForce = 600f;
        public float firstClickRightLegForwardBottomSectionSpeed = 60f;
        public float firstClickRightLegForwardBottomSectionForce = 200f;
        public float firstClickLeftLegBackwardTopSectionSpeed = 120f;
        public float firstClickLeftLegBackwardTopSectionForce = 200f;
        public float firstClickLeftLegBackwardBottomSectionSpeed = -120f;
        public float firstClickLeftLegBackwardBottomSectionForce = 600f;
        /// <summary>
        /// Shoe masses alternate with the step: the left shoe is 1 and the right 0.1 on first and
        /// odd clicks, and the reverse on even clicks.
        /// </summary>
        public float firstClickLeftShoeMass = 1f;
        public float firstClickRightShoeMass = 0.1f;
        public float oddClickRightLegForwardTopSectionSpeed = -120f;
        public float oddClickRightLegForwardTopSectionForce = 600f;
        public float oddClickRightLegForwardBottomSectionSpeed = 60f;
        public float oddClickRightLegForwardBottomSectionForce = 200f;
        public float oddClickLeftLegBackwardTopSectionSpeed = 60f;
        public float oddClickLeftLegBackwardTopSectionForce = 200f;
        public float oddClickLeftLegBackwardBottomSectionSpeed = -180f;
        public float oddClickLeftLegBackwardBottomSectionForce = 600f;
        public float oddClickLeftShoeMass = 1f;
        public float oddClickRightShoeMass = 0.1f;
        public float evenClickRightLegBackwardTopSectionSpeed = 60f;
        public float evenClickRightLegBackwardTopSectionForce = 100f;
        public float evenClickRightLegBackwardBottomSectionSpeed = -180f;
        public float evenClickRightLegBackwardBottomSectionForce = 600f;
        public float evenClickLeftLegForwardTopSectionSpeed = -120f;
        public float evenClickLeftLegForwardTopSectionForce = 600f;
        public float evenClickLeftLegForwardBottomSectionSpeed = 60f;
        public float evenClickLeftLegForwardBottomSectionForce = 200f;
        public float evenClickLeftShoeMass = 0.1f;
        public float evenClickRightShoeMass = 1f;
        #endregion

        #region Failure threshold values
        /// <summary>
        /// The default start value, 3.5, is larger than the end value, 2.
        /// </summary>
        public float startFailureYThreshold = 3.5f;
        public float endFailureYThreshold = 2f;
        public float failureThresholdIncreaseRate = 1f;
        #endregion
    }
}
