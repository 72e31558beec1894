namespace ElbeRix.Flow.Designer.Extensions
{
    public static class IntExtensions
    {
        // this will check if a number is between two other numbers. ex: 9.IsBetween(9, 11, true) == returns true, 9.IsBetween(9, 11) == returns false;
        public static bool IsBetween(this int input, int from, int to, bool includeEdgeValues = false)
        {
            // Edges count only when asked: 9.IsBetween(9, 11) is false, 9.IsBetween(9, 11, true)
            // is true.
            if (includeEdgeValues)
            {
                return input >= from && input <= to;
            }
            else
            {
                return input > from && input < to;
            }
        }
    }
}
