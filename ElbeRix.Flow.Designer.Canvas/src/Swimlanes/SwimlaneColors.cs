/*
 * Holds a fixed palette of four lane colours and picks colours from it. A colour is chosen by
 * stepping forward or backward from a neighbour's colour, wrapping at either end, or at random
 * while leaving out given colours.
 */
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public static class SwimlaneColors
    {
        static SwimlaneColors()
        {
            Colors = new List<System.Drawing.Color>
            {
                ColorExtensions.GetFromHex("#e6ffea"),
                ColorExtensions.GetFromHex("#fcfad9"),
                ColorExtensions.GetFromHex("#fff2f1"),
                ColorExtensions.GetFromHex("#cfe2ec")
            };
        }

        public static List<System.Drawing.Color> Colors { get; }

        public static System.Drawing.Color GetNextTop(System.Drawing.Color previousSwimlaneColor)
        {
            int index = Colors.IndexOf(previousSwimlaneColor);

            // Moves one step forward and wraps. The last index (3) goes to 0, and a colour not in
            // the palette (-1) also goes to 0.
            int resultIndex = index == Colors.Count - 1 || index == -1 ? 0 : index + 1;

            return Colors[resultIndex];
        }

        public static System.Drawing.Color GetNextBottom(System.Drawing.Color previousSwimlaneColor)
        {
            int index = Colors.IndexOf(previousSwimlaneColor);

            // Moves one step backward. Index 0 and a colour not in the palette both go to the last
            // index, 3.
            int resultIndex = index <= 0 ? Colors.Count - 1 : index - 1;

            return Colors[resultIndex];
        }

        public static System.Drawing.Color GetRandom(params System.Drawing.Color[] excluded)
        {
            System.Drawing.Color[] temp = Colors.Where(x => !excluded.Contains(x)).ToArray();

            // Throws when the excluded colours cover the whole palette.
            if (!temp.Any())
            {
                throw new ProgrammerSanityException("We are all out of colors, buy more!");
            }

            // A new Random is created on each call to pick uniformly among the remaining colours.
            Random rnd = new Random();
            int toBeReturned = rnd.Next(0, temp.Length);

            return temp[toBeReturned];
        }
    }
}
