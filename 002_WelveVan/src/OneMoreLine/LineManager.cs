/*
 * Draws the player's path as chained LineRenderers of 100 positions each. Every 0.05 seconds the
 * player's position is recorded as the next point. Between samples, all unused positions of the
 * current piece are pinned to the player, so the line always ends at the player. When a piece
 * fills, drawing continues on a reused or newly added piece. ResetPoints zeroes every piece and
 * restarts at the first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OneMoreLine
{
	public class lineManager : MonoBehaviour
	{

		Transform player;
		private List<LineRenderer> lineR = new List<LineRenderer>();
		private int numberOfPositions = 100;
		private int pieceIndex;
		private int positionIndex;
		private Vector3 lastPoint = Vector3.zero;
		private float trackFreq = 0.05f;
		private float trackCD;
		public Material lineMat;

		void Start ()
		{
			player = GameObject.Find("Player").transform;

			AddPiece();
			ResetPoints();
		}
		
		void AddPiece()
		{
			GameObject lineObj = new GameObject();
			lineObj.transform.parent = transform;
			LineRenderer line = lineObj.AddComponent<LineRenderer>();
			line.positionCount = numberOfPositions;
			line.material = lineMat;

			lineR.Add(line);
		}

		public void ResetPoints()
		{
			for(int i = 0; i < lineR.Count; i++)
			{
				for(int x = 0; x < numberOfPositions; x++)
				{
					lineR[i].SetPosition(x, Vector3.zero);
				}
			}
			pieceIndex = 0;
			positionIndex = 0;
			trackCD = trackFreq;
		}

		void SetNextPoint(Vector3 pos)
		{
			// A full piece hands over to the next, which starts with lastPoint at index 0 so the
			// pieces join. A new piece is only added when no spare one remains from before a
			// reset.
			if(positionIndex >= numberOfPositions)
			{
				if(pieceIndex >= lineR.Count - 1)
				{
					AddPiece();
				}
				pieceIndex++;
				lineR[pieceIndex].SetPosition(0, lastPoint);
				positionIndex = 1;
			}

			// Filling the rest with pos stops the tail from reaching back to zero.
			for(int x = positionIndex; x < numberOfPositions; x++)
			{
				lineR[pieceIndex].SetPosition(x, pos);
			}

			positionIndex++;
			lastPoint = pos;
		}

		void LockPointsToPlayer()
		{
			for(int x = positionIndex; x < numberOfPositions; x++)
			{
				lineR[pieceIndex].SetPosition(x, player.position);
			}
		}

		void Update ()
		{
			trackCD -= Time.deltaTime;
			if(trackCD < 0)
			{
				trackCD += trackFreq;
				SetNextPoint(player.position);
			}
			else
			{
				LockPointsToPlayer();
			}
		}
	}
}
