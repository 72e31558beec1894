/*
 * Wraps an icon's name as a value compared by its string, and derives from it the resource names
 * of the icon's variants.
 */
using System;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public sealed class IconCodeName : IEquatable<IconCodeName>
    {
        private readonly string _name;

        public IconCodeName(string name)
        {
            _name = name;
        }

        public string ToResoureName(IconResourceVariation variation)
        {
            // Background appends "-bg", Small prefixes "small-", and any other variation returns
            // the bare name: for "gear" that is "gear-bg", "small-gear" and "gear".
            return variation switch
            {
                IconResourceVariation.Background => $"{_name}-bg",
                IconResourceVariation.Small => $"small-{_name}",
                _ => _name
            };
        }

        public bool Equals(IconCodeName other)
        {
            return other._name == _name;
        }

        public override bool Equals(object obj)
        {
            return obj is IconCodeName other && other._name == _name;
        }

        /// <summary>
        /// Hash comes from the name, matching Equals, so equal code names land in the same
        /// dictionary bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        public override string ToString()
        {
            return _name;
        }

        public static bool operator ==(IconCodeName left, IconCodeName right)
        {
            // Null-conditional access makes two nulls compare equal, and null compare equal to an
            // instance whose name is null.
            return left?._name == right?._name;
        }

        public static bool operator !=(IconCodeName left, IconCodeName right)
        {
            return left?._name != right?._name;
        }

    }
}
