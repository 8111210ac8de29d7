/*
 * Hands out materials for the selected level theme. currentLevel picks the door material and the
 * pool from which each panel's second material is drawn, while the ticket and hostile materials
 * are shared by all themes. The arrays are assigned in the inspector, and the getters return the
 * stored arrays themselves.
 */
using UnityEngine;


namespace WelveVan
{
    public class materialManager : MonoBehaviour
    {
        /// <summary>
        /// Theme choices; each one has its own door material and panel array below.
        /// </summary>
        public enum CreationLevels { Beaming, Bubbling, Galactic, Gusty, Rover, Simple }

        public CreationLevels currentLevel = CreationLevels.Gusty;

        public Material baseMat;

        public Material beamingDoorMat;
        public Material gustyDoorMat;
        public Material bubblingDoorMat;
        public Material galacticDoorMat;
        public Material roverDoorMat;
        public Material simpleDoorMat;

        public Material[] beamingPanelMats;
        public Material[] gustyPanelMats;
        public Material[] galacticPanelMats;
        public Material[] bubblingPanelMats;
        public Material[] roverPanelMats;
        public Material[] simplePanelMats;

        public Material[] ticketMats;
        public Material[] hostileMats;


        void Awake()
        {

        }

        /// <summary>
        /// Every theme has its own case. The default, reachable only through a value cast from
        /// outside the enum, falls back to the simple door.
        /// </summary>
        public Material GetDoorMaterial()
        {
            switch (currentLevel)
            {
                case CreationLevels.Gusty:
                    return gustyDoorMat;
                case CreationLevels.Beaming:
                    return beamingDoorMat;
                case CreationLevels.Bubbling:
                    return bubblingDoorMat;
                case CreationLevels.Galactic:
                    return galacticDoorMat;
                case CreationLevels.Rover:
                    return roverDoorMat;
                case CreationLevels.Simple:
                    return simpleDoorMat;
                default:
                    return simpleDoorMat;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so a change made by one caller shows up for every later
        /// caller.
        /// </summary>
        public Material[] GetSingleTicketMaterial()
        {
            return ticketMats;
        }

        public Material[] GetHostileMaterial()
        {
            return hostileMats;
        }

        /// <summary>
        /// Builds a fresh two-slot array: slot 0 is always baseMat, and slot 1 is a random entry
        /// from the current theme's panel array. The upper bound of Random.Range is excluded, so
        /// every entry can come up. An empty panel array for the active theme makes the indexing
        /// throw.
        /// </summary>
        public Material[] GetRandomMaterial()
        {
            Material[] newMats = new Material[2];

            newMats[0] = baseMat;

            switch (currentLevel)
            {
                case CreationLevels.Gusty:
                    newMats[1] = gustyPanelMats[Random.Range(0, gustyPanelMats.Length)];
                    break;
                case CreationLevels.Beaming:
                    newMats[1] = beamingPanelMats[Random.Range(0, beamingPanelMats.Length)];
                    break;
                case CreationLevels.Bubbling:
                    newMats[1] = bubblingPanelMats[Random.Range(0, bubblingPanelMats.Length)];
                    break;
                case CreationLevels.Galactic:
                    newMats[1] = galacticPanelMats[Random.Range(0, galacticPanelMats.Length)];
                    break;
                case CreationLevels.Rover:
                    newMats[1] = roverPanelMats[Random.Range(0, roverPanelMats.Length)];
                    break;
                case CreationLevels.Simple:
                    newMats[1] = simplePanelMats[Random.Range(0, simplePanelMats.Length)];
                    break;
                default:
                    newMats[1] = gustyPanelMats[Random.Range(0, gustyPanelMats.Length)];
                    break;
            }
            return newMats;
        }

    }
}
