/*
 * Holds a studio's name, ID and game list. Its static helpers build arrays of display names from
 * studio lists, with a leading "-" entry and trailing spaces that keep equal names distinct.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK.Setup
{
    public class Studio
    {
        public string Name { get; private set; }
        public string ID { get; private set; }
        public List<Game> Games { get; private set; }

        public static string[] GetStudioNames(List<Studio> studios, bool addFirstEmpty = true)
        {
            if (studios == null)
            {
                return new [] {"-"};
            }

            // With addFirstEmpty set, every name shifts up one slot behind the "-" entry.
            if (addFirstEmpty)
            {
                var output = new string[studios.Count + 1];
                output[0] = "-";

                var extraSpaces = string.Empty;
                for (int i = 0; i < studios.Count; i++)
                {
                    // Entry i gets i trailing spaces, so two studios both named A become "A" and
                    // "A ".
                    output[i + 1] = studios[i].Name + extraSpaces;
                    extraSpaces += " ";
                }

                return output;
            }
            else
            {
                var output = new string[studios.Count];

                var extraSpaces = string.Empty;
                for (int i = 0; i < studios.Count; i++)
                {
                    output[i] = studios[i].Name + extraSpaces;
                    extraSpaces += " ";
                }

                return output;
            }
        }

        public static string[] GetGameNames(int index, List<Studio> studios)
        {
            // A null studio list or a null game list yields just "-"; index must still be in range
            // whenever studios is non-null.
            if (studios == null || studios[index].Games == null)
            {
                return new [] {"-"};
            }

            // The array is one slot larger than the game count, with "-" first and game i at slot
            // i+1.
            var output = new string[studios[index].Games.Count + 1];
            output[0] = "-";

            var extraSpaces = string.Empty;
            for (int i = 0; i < studios[index].Games.Count; i++)
            {
                output[i + 1] = studios[index].Games[i].Name + extraSpaces;
                extraSpaces += " ";
            }

            return output;
        }

        public Studio(string name, string id, List<Game> games)
        {
            Name = name;
            ID = id;
            Games = games;
        }
    }
}
