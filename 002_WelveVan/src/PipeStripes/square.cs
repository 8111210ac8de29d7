/*
 * Shows one pipe piece in a grid cell, chosen from a node flag and four connection flags. Awake
 * maps each SegmentTypes value to a child under Segments and draws once. UpdatePath hides every
 * piece and then activates at most one. Each setter redraws immediately. SetColourIndex swaps the
 * node piece sprites by a one-based colour index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PipeStripes
{
	public class square : MonoBehaviour
	{	
		/// <summary>
		/// Serialized flags, so values set in the inspector are drawn by Awake.
		/// </summary>
		public bool isNode;
		public bool leftConn;
		public bool topConn;
		public bool rightConn;
		public bool bottomConn;

		/// <summary>
		/// Values are indexes into segments. ActivateAndColour relies on 0–3 being corners, 4–8
		/// node pieces and 9–14 open ends and straights.
		/// </summary>
		enum SegmentTypes
		{
			TopRight 	= 0,
			TopLeft 	= 1,
			BottomRight = 2,
			BottomLeft	= 3,
			Node 		= 4,
			NodeTop 	= 5,
			NodeBottom	= 6,
			NodeLeft	= 7,
			NodeRight	= 8,
			Top			= 9,
			Bottom		= 10,
			Left		= 11,
			Right		= 12,
			Horizontal	= 13,
			Vertical	= 14,
		}

		/// <summary>
		/// Sphere sprites for the four directional node pieces, indexed by colour index minus one.
		/// </summary>
		[SerializeField] private List<Sprite> _energySphereList = new List<Sprite>();
		/// <summary>
		/// Sprite for the unconnected Node piece, with the same indexing.
		/// </summary>
		[SerializeField] private List<Sprite> _energyTerminus = new List<Sprite>();
		[SerializeField] private List<Sprite> _beamCornerList = new List<Sprite>();
		[SerializeField] private List<Sprite> _beamCutoffList = new List<Sprite>();
		[SerializeField] private List<Sprite> _beamStraightList = new List<Sprite>();


		/// <summary>
		/// One slot per SegmentTypes value; all 15 must be filled because UpdatePath deactivates
		/// every slot.
		/// </summary>
		GameObject[] segments = new GameObject[15];
	
		void Awake ()
		{
			// Every child name must exist, since .gameObject on a failed Find throws.
			Transform segTrans = transform.Find("Segments");

			segments[(int)SegmentTypes.TopRight] 		= segTrans.Find("Corner-TopRight").gameObject;
			segments[(int)SegmentTypes.TopLeft]  		= segTrans.Find("Corner-TopLeft").gameObject;
			segments[(int)SegmentTypes.BottomRight] 	= segTrans.Find("Corner-BottomRight").gameObject;
			segments[(int)SegmentTypes.BottomLeft]		= segTrans.Find("Corner-BottomLeft").gameObject;
			segments[(int)SegmentTypes.Vertical]		= segTrans.Find("Straight-Vertical").gameObject;
			segments[(int)SegmentTypes.Horizontal]		= segTrans.Find("Straight-Horizontal").gameObject;
			segments[(int)SegmentTypes.Node]			= segTrans.Find("Terminus").gameObject;
			segments[(int)SegmentTypes.NodeLeft]		= segTrans.Find("Terminus-Left").gameObject;
			segments[(int)SegmentTypes.NodeRight]		= segTrans.Find("Terminus-Right").gameObject;
			segments[(int)SegmentTypes.NodeBottom]		= segTrans.Find("Terminus-Down").gameObject;
			segments[(int)SegmentTypes.NodeTop]			= segTrans.Find("Terminus-Top").gameObject;
			segments[(int)SegmentTypes.Top]				= segTrans.Find("Segment-Up").gameObject;
			segments[(int)SegmentTypes.Bottom]			= segTrans.Find("Segment-Down").gameObject;
			segments[(int)SegmentTypes.Left]			= segTrans.Find("Segment-Left").gameObject;
			segments[(int)SegmentTypes.Right]			= segTrans.Find("Segment-Right").gameObject;

			UpdatePath();
		}

		private void UpdatePath()
		{
			// clear old segments
			for(int x = 0; x < segments.Length; x++)
			{
				segments[x].SetActive(false);
			}

			// A node shows one direction only, by priority left, right, top, bottom. A node with
			// top and left shows NodeLeft.
			if(isNode)
			{
				if(leftConn)
				{
					ActivateAndColour(SegmentTypes.NodeLeft);
				}
				else if(rightConn)
				{
					ActivateAndColour(SegmentTypes.NodeRight);
				}
				else if(topConn)
				{
					ActivateAndColour(SegmentTypes.NodeTop);
				}
				else if(bottomConn)
				{
					ActivateAndColour(SegmentTypes.NodeBottom);
				}
				else{
					ActivateAndColour(SegmentTypes.Node);
				}
			}
			else
			{
				// Left pairs first with top, then bottom, then right. Left, right and top together
				// show TopLeft, so three or four connections collapse to one piece. With no flags,
				// nothing is visible.
				if(leftConn)
				{
					if(topConn)
					{
						ActivateAndColour(SegmentTypes.TopLeft);
					}
					else if(bottomConn)
					{
						ActivateAndColour(SegmentTypes.BottomLeft);
					}
					else if(rightConn)
					{
						ActivateAndColour(SegmentTypes.Horizontal);
					}
					else{
						ActivateAndColour(SegmentTypes.Left);
					}
				}
				else if(rightConn)
				{
					if(topConn)
					{
						ActivateAndColour(SegmentTypes.TopRight);
					}
					else if(bottomConn)
					{
						ActivateAndColour(SegmentTypes.BottomRight);
					}
					else{
						ActivateAndColour(SegmentTypes.Right);
					}
				}
				else if(topConn)
				{
					if(bottomConn)
					{
						ActivateAndColour(SegmentTypes.Vertical);
					}
					else{
						ActivateAndColour(SegmentTypes.Top);
					}
				}
				else if(bottomConn)
				{
					ActivateAndColour(SegmentTypes.Bottom);
				}
			}
		}
		private void ActivateAndColour(SegmentTypes use)
		{
			segments[(int)use].SetActive(true);
			// Corners, open ends and straights are reset to unit scale, while node pieces keep
			// their scale.
			if((int)use <= 3 || (int)use >= 9)
			{
				segments[(int)use].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}

		/// <summary>
		/// Setting several flags redraws once per call; ClearAllData sets all at once.
		/// </summary>
		public void SetAsNode(bool toTrue)
		{
			isNode = toTrue;
			UpdatePath();
		}

		public void SetLeftConnection(bool toTrue)
		{
			leftConn = toTrue;
			UpdatePath();
		}

		public void SetRightConnection(bool toTrue)
		{
			rightConn = toTrue;
			UpdatePath();
		}

		public void SetTopConnection(bool toTrue)
		{
			topConn = toTrue;
			UpdatePath();
		}

		public void SetBottomConnection(bool toTrue)
		{
			bottomConn = toTrue;
			UpdatePath();
		}

		public void ClearAllData()
		{
			isNode = false;
			leftConn = false;
			topConn = false;
			rightConn = false;
			bottomConn = false;
			UpdatePath();
		}

		public void SetColour(Color c)
		{

		}

		/// <summary>
		/// The index is one-based, so 1 selects the first sprite. An index past a list's length
		/// leaves that sprite unchanged. Sprites are set whether or not the piece is showing, so
		/// they persist across redraws.
		/// </summary>
		public void SetColourIndex(int index)
		{
			--index;

			if(_energyTerminus.Count > index)
			{
				if(segments[(int)SegmentTypes.Node].GetComponent<SpriteRenderer>() != null)
				{
					segments[(int)SegmentTypes.Node].GetComponent<SpriteRenderer>().sprite = _energyTerminus[index];
				}
			}

			if(_energySphereList.Count > index)
			{
				if(segments[(int)SegmentTypes.NodeLeft].GetComponent<SpriteRenderer>() != null)
				{
					segments[(int)SegmentTypes.NodeLeft].GetComponent<SpriteRenderer>().sprite = _energySphereList[index];
				}

				if(segments[(int)SegmentTypes.NodeRight].GetComponent<SpriteRenderer>() != null)
				{
					segments[(int)SegmentTypes.NodeRight].GetComponent<SpriteRenderer>().sprite = _energySphereList[index];
				}

				if(segments[(int)SegmentTypes.NodeBottom].GetComponent<SpriteRenderer>() != null)
				{
					segments[(int)SegmentTypes.NodeBottom].GetComponent<SpriteRenderer>().sprite = _energySphereList[index];
				}

				if(segments[(int)SegmentTypes.NodeTop].GetComponent<SpriteRenderer>() != null)
				{
					segments[(int)SegmentTypes.NodeTop].GetComponent<SpriteRenderer>().sprite = _energySphereList[index];
				}
			}

		}

		void Update ()
		{		
		}
	}
}
