/*
 * A level path piece that finds its named child markers on wake, can be hidden with TurnOffPath or
 * shown and positioned with PlacePath, and exposes its Next transform and Asteroid position so
 * other code can chain segments and place objects on them.
 */
using UnityEngine;
using GoogleMobileAds.Api;

namespace ZigZag
{
	public class pathSegment : MonoBehaviour
	{
		private Transform placePoint;
		private Transform nextPoint;	
		private Transform asteroidPoint;
		private SpriteRenderer[] lightRenderers;

		public Collider[] colliders;
		public Sprite[] lightSprites = new Sprite[5];		

		/// <summary>
		/// Expects children named Placement, Next, Asteroid and Lights, and each child of Lights
		/// must have a SpriteRenderer.
		/// </summary>
		private void Awake()
		{
			this.placePoint = this.transform.Find("Placement");		
			this.nextPoint = this.transform.Find("Next");		
			this.asteroidPoint = this.transform.Find("Asteroid");

			Transform lightsParent = this.transform.Find("Lights");
			this.lightRenderers = new SpriteRenderer[lightsParent.childCount];			
		
			for(int i = 0; i < this.lightRenderers.Length; i++)
			{		
				this.lightRenderers[i] = lightsParent.GetChild(i).gameObject.GetComponent<SpriteRenderer>();
			}
		}

		/// <summary>
		/// setTo must be a valid index into lightSprites, and every light gets that same sprite.
		/// </summary>
		public void SetLightColours(int setTo)
		{		
			for(int i = 0; i < this.lightRenderers.Length; i++)
			{				
				this.lightRenderers[i].sprite = this.lightSprites[setTo];	
			}
		}

		public Vector3 GetAsteroidPoint()
		{
			return this.asteroidPoint.position;
		}	

		public Transform GetNextPoint()
		{
			return this.nextPoint;
		}	

		public void TurnOffPath()
		{	
			for(int i = 0; i < this.colliders.Length; i++)
			{	
				this.colliders[i].enabled = false;
			}
		
			for(int i = 0; i < this.lightRenderers.Length; i++)
			{				
				this.lightRenderers[i].enabled = false;
			}
			this.GetComponent<Renderer>().enabled = false;
		}	

		public void PlacePath(Transform point)
		{
			for(int i = 0; i < this.colliders.Length; i++)
			{	
				this.colliders[i].enabled = true;
			}
		
			for(int i = 0; i < this.lightRenderers.Length; i++)
			{				
				this.lightRenderers[i].enabled = true;
			}
			this.GetComponent<Renderer>().enabled = true;

			// Making the segment a child of its own detached Placement marker lets moving the
			// marker carry the whole segment, so Placement lands exactly on point.
			this.placePoint.parent = null;		
			Transform curParent = this.transform.parent;
			this.transform.parent = this.placePoint;

			this.placePoint.position = point.position;
			this.placePoint.rotation = point.rotation;		
			// Restore the original parent, then re-attach the marker beneath the segment.
			this.transform.parent = curParent;
			this.placePoint.parent = this.transform;
		}
	}
}
