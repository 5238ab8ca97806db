/*
 * Holds a studio's name, string ID and game list, and turns a list of studios, or one studio's
 * games, into arrays of display names. Where a placeholder slot is used, "-" comes first. Each
 * later entry gets one more trailing space than the one before it, so equal names still give
 * distinct strings.
 */
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public class Studio
    {
        public Studio(string name, string id, List<Game> games)
        {
            Name = name;
            ID = id;
            Games = games;
        }

        public string Name { get; private set; }
        public string ID { get; private set; }
        public List<Game> Games { get; private set; }

        /// <summary>
        /// With studios "A" and "A", addFirstEmpty true gives {"-", "A", "A "} and false gives
        /// {"A", "A "}. A null list gives just {"-"} whatever the flag.
        /// </summary>
        public static string[] GetStudioNames(List<Studio> studios, bool addFirstEmpty = true)
        {
            if (studios == null)
            {
                return new string[] { "-" };
            }

            if (addFirstEmpty)
            {
                var returnStudios = new string[studios.Count + 1];
                returnStudios[0] = "-";

                var appendString = string.Empty;
                for (int i = 0; i < studios.Count; i++)
                {
                    returnStudios[i + 1] = studios[i].Name + appendString;
                    appendString += " ";
                }
                return returnStudios;
            }

            var returnStudios2 = new string[studios.Count];
            var appendString2 = string.Empty;
            for (int i = 0; i < studios.Count; i++)
            {
                returnStudios2[i] = studios[i].Name + appendString2;
                appendString2 += " ";
            }
            return returnStudios2;
        }

        /// <summary>
        /// index must be a valid position in studios. A null list, or a studio whose Games is null,
        /// gives {"-"}; otherwise "-" leads the game names.
        /// </summary>
        public static string[] GetGameNames(int index, List<Studio> studios)
        {
            if (studios == null || studios[index].Games == null)
            {
                return new string[] { "-" };
            }

            var returnStudios = new string[studios[index].Games.Count + 1];
            returnStudios[0] = "-";

            var appendString = string.Empty;
            for (int i = 0; i < studios[index].Games.Count; i++)
            {
                returnStudios[i + 1] = studios[index].Games[i].Name + appendString;
                appendString += " ";
            }
            return returnStudios;
        }
    }
}
