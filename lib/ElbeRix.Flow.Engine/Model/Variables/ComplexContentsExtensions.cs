namespace ElbeRix.Flow.Engine.Model.Variables
{
    public static partial class ComplexContentsExtensions
    {
        /// <summary>True when the contents come from a named type.</summary>
        public static bool IsDerived(this IComplexContents contents) => contents is DerivedComplexContents;

        /// <summary>The contents as derived from a named type; they must be.</summary>
        public static DerivedComplexContents AsDerived(this IComplexContents contents) => (DerivedComplexContents)contents;
    }
}
