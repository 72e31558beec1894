using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// Returns name when no item of source is called so; otherwise name with a number after it
        /// that no item uses. With includingNumber, a number already ending the name is the one
        /// counted on from ("col2" gives "col3"); without, counting starts at 2 after the whole
        /// name ("column" gives "column2").
        /// </summary>
        public static string UniqueName<T>(this IEnumerable<T> source, string name, Func<T, string> nameOf, bool includingNumber = true)
        {
            var taken = new HashSet<string>(source.Select(nameOf));
            if (!taken.Contains(name)) return name;

            var baseName = name;
            var counter = 2;
            var trailingNumber = Regex.Match(name, @"\d+$");
            if (includingNumber && trailingNumber.Success && trailingNumber.Index > 0 && int.TryParse(trailingNumber.Value, out var number))
            {
                baseName = name.Substring(0, trailingNumber.Index);
                counter = number + 1;
            }

            while (taken.Contains(baseName + counter)) counter++;
            return baseName + counter;
        }
    }
}
