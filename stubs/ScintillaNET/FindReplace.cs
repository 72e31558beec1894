// Replacement for ScintillaNET.FindReplace: finds text in a range, ignoring case like Scintilla's default search.
using System;
using System.Collections.Generic;

namespace ScintillaNET
{
    public class FindReplace
    {
        private readonly Scintilla owner;

        internal FindReplace(Scintilla owner)
        {
            this.owner = owner;
        }

        public List<Range> FindAll(Range range, string searchString)
        {
            var result = new List<Range>();
            if (string.IsNullOrEmpty(searchString)) return result;
            var text = owner.Text;
            int position = range.Start;
            while (position <= range.End - searchString.Length)
            {
                int found = text.IndexOf(searchString, position, range.End - position, StringComparison.OrdinalIgnoreCase);
                if (found < 0) break;
                result.Add(new Range(found, found + searchString.Length, owner));
                position = found + searchString.Length;
            }
            return result;
        }
    }
}
