/*
 * Keeps the character's sprites, tints, booster visuals and jump-particle materials in step with
 * the selected character and active booster. Update polls every frame, but the visuals are rebuilt
 * only when the character or booster level changes. `KillBigtimer` swaps the current character for
 * its goo sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

namespace SimpleStrider
{
	public class striderImageChanger : MonoBehaviour
	{
		public Color[] characterColours = new Color[5];
		public GameObject[] characterTints;
		public ParticleSystem[] jumpBlasts;

		public GameObject[] characters = new GameObject[5];
		public GameObject[] characterBoosters = new GameObject[5];
		public GameObject[] goodBoosters = new GameObject[3];
		public Material[] jumpParticles = new Material[5];
		/// <summary>
		/// Both start at -1, so the first CheckAndUpdate differs from any real value and always
		/// applies the visuals.
		/// </summary>
		private int boosterLevel = -1;
		private int character = -1;

		public GameObject[] gooSprites = new GameObject[5];

		public void KillBigtimer()
		{
			// `character` is the index last applied by CheckAndUpdate.
			gooSprites[character].SetActive(true);
			characters[character].SetActive(false);
		}

		private void Update()
		{
			CheckAndUpdate();
		}

		public void CheckAndUpdate()
		{
			var c = (int) PlayerProfile.currentCharacter;
			// Booster level 0 means none; 1, 2 and 3 stand for the super, mega and epic types.
			var b = 0;
			if (BoosterManager.Instance != null && BoosterManager.Instance.ActiveBooster != null)
				if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.SUPER)
					b = 1;
				else if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.MEGA)
					b = 2;
				else if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.EPIC)
					b = 3;
				else
					b = 0;
			else
				b = 0;
			if (boosterLevel != b || character != c)
			{
				character = c;
				boosterLevel = b;
			}
			else
			{
				return;
			}

			// With no booster, the character's own booster is shown. Otherwise `goodBoosters[level
			// - 1]` is shown and all character boosters are hidden.
			if (boosterLevel == 0)
			{
				for (var i = 0; i < goodBoosters.Length; i++) goodBoosters[i].SetActive(false);
				for (var i = 0; i < characterBoosters.Length; i++)
					if (i != character)
						characterBoosters[i].SetActive(false);
					else
						characterBoosters[i].SetActive(true);
			}
			else
			{
				for (var i = 0; i < goodBoosters.Length; i++)
					if (i != boosterLevel - 1)
						goodBoosters[i].SetActive(false);
					else
						goodBoosters[i].SetActive(true);
				for (var i = 0; i < characterBoosters.Length; i++) characterBoosters[i].SetActive(false);
			}

			for (var i = 0; i < characters.Length; i++)
				if (i != character)
					characters[i].SetActive(false);
				else
					characters[i].SetActive(true);
			for (var i = 0; i < characterTints.Length; i++)
				characterTints[i].GetComponent<SpriteRenderer>().color = characterColours[character];
			// Goo sprites are hidden only when a change is applied, so a goo sprite set by
			// KillBigtimer stays until the character or booster changes.
			for (var i = 0; i < gooSprites.Length; i++) gooSprites[i].SetActive(false);
			jumpBlasts[0].GetComponent<Renderer>().material = jumpParticles[character];
			jumpBlasts[1].GetComponent<Renderer>().material = jumpParticles[character];
		}
	}
}
