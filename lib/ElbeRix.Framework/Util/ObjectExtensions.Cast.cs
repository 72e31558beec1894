namespace ElbeRix.Framework.Util
{
    public static partial class ObjectExtensions
    {
        /// <summary>
        /// Casts a value to T; throws InvalidCastException when it is no T.
        /// </summary>
        public static T Cast<T>(this object value)
        {
            return (T)value;
        }
    }
}
