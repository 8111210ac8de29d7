namespace DynamicDash
{
	using UnityEngine;

	/// <summary>
	/// Enables exactly one child tunnel variant at a time; every getter below reads the variant
	/// picked by the last SelectRandomTunnel call.
	/// </summary>
	public class tunnelSpawn : MonoBehaviour
	{
		//store access instance for each tunnel type
		private tunnel[] possibleSegments;

		//store current level mats
		private Material currentTunnelMat;
		private Material currentObstacleMat;
		private Material currentIrisMat;

		//keep track of the active tunnel
		private int activeSegment = -1;

		#region Awake

		//Get the acquired tunnel type on awake
		void Awake()
		{
			// Variant order follows child order in the hierarchy, so index 1 must be the straight
			// tunnel that the selection below forces.
			possibleSegments = gameObject.GetComponentsInChildren<tunnel>();
		}

		#endregion
		public void SetTunnelMaterials(Material tunnelMat, Material obstacleMat, Material irisMat){
			currentTunnelMat = tunnelMat;
			currentObstacleMat = obstacleMat;
			currentIrisMat = irisMat;
		}
		#region Tunnel selection

		//selection with optional straight chance
		public float SelectRandomTunnel(int obstacleOdds, float tunnelRot, float ticketOdds, bool forceIris, int extraStraightChance = 0)
		{
		
			//get a random type
			int obj = Random.Range(0, possibleSegments.Length + extraStraightChance);

			//if it is a prefab
			if (obj > 0)
			{
				// Any roll above zero collapses to index 1, so extraStraightChance only raises the
				// odds of the straight tunnel; index 0 keeps a single slot out of Length +
				// extraStraightChance.
				obj = 1;
			}
			//If the tutorial is active, spawn straight tunnels
			if (TALNETRO.SceneManager.Instance.CheckTutorial())
			{
				obj = 1;
			}

			//set active segment
			activeSegment = obj;

			//enable selected type
			for (int i = 0; i < possibleSegments.Length; i++)
			{
				// Only index 0 or 1 can match here, so any variant past index 1 always stays
				// disabled.
				if (i == obj)
				{
					possibleSegments[i].gameObject.SetActive(true);
				}
				else
				{
					possibleSegments[i].gameObject.SetActive(false);
				}
			}

			//select random tunnel and return last selected quaternion
			return possibleSegments[activeSegment].Initialize(obstacleOdds, tunnelRot, ticketOdds, currentTunnelMat, currentObstacleMat, forceIris, currentIrisMat);
		}

		//start the animations on a selected tunnel
		public void ActivateAnimations(float animSpeed = 1)
		{
			// activeSegment starts at -1, so calling this or the getters below before
			// SelectRandomTunnel indexes out of range.
			possibleSegments[activeSegment].ActivateAnimations(animSpeed);
		}
		#endregion

		//returns the number of indices inside this segment
		#region Get Segment Data
		public int GetNumberOfIndices()
		{
			return possibleSegments[activeSegment].GetNumberOfIndices();
		}

		public Transform GetTransformAtIndex(int index)
		{
			return possibleSegments[activeSegment].GetTransformAtIndex(index);
		}
		#endregion
	}
}
