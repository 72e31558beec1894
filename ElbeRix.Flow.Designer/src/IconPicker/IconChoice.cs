/*
 * Holds an optional background and an optional foreground icon code name, and converts them to and
 * from a hyphen-joined string such as "a-b". The constructor drops the foreground whenever the
 * background is absent, so a foreground never stands alone.
 */
using System.Linq;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public class IconChoice
    {
        public static IconChoice Empty()
        {
            return new IconChoice(Actually.No<IconCodeName>(), Actually.No<IconCodeName>());
        }

        public IconChoice(IMaybe<IconCodeName> background, IMaybe<IconCodeName> foreground)
        {
            Background = background;
            // Example: background None with foreground Some(x) gives Foreground None.
            Foreground = foreground.Where(_ => background.IsSome());
        }

        public static IconChoice FromString(string choice)
        {
            // Null, empty and whitespace-only strings all give a choice with neither part set.
            if (string.IsNullOrWhiteSpace(choice))
            {
                return Empty();

            }
            var tagAndName = choice.Split('-');
            if (tagAndName.Length == 0)
            {
                return Empty();
            }
            if (tagAndName.Length == 1)
            {
                return new IconChoice(new IconCodeName(tagAndName[0]).ToSome(), Actually.No<IconCodeName>());

            }

            // Only the first two parts are read: "a-b-c" gives background "a" and foreground "b",
            // and "c" is dropped.
            return new IconChoice(new IconCodeName(tagAndName[0]).ToSome(), new IconCodeName(tagAndName[1]).ToSome());
        }

        /// <summary>
        /// Joins the present names onto an empty seed, then strips the leading hyphen: Some(a),
        /// Some(b) builds "-a-b" and returns "a-b"; with neither part set the result is empty.
        /// </summary>
        public override string ToString()
            => Background
                .ToEnumerable()
                .Concat(Foreground.ToEnumerable())
                .Aggregate("", (sum, next) => $"{sum}-{next}")
                .TrimStart('-');

        public IMaybe<IconCodeName> Background { get; }
        public IMaybe<IconCodeName> Foreground { get; }
    }
}
