namespace Engine.Scripting2.Syntax;

public abstract partial class SynExpr
{
    /// <summary>
    /// The keywords of the query forms; the grammar matches them in any letter case.
    /// </summary>
    public static class Keywords
    {
        public const string Select = "select";
        public const string Distinct = "distinct";
        public const string From = "from";
        public const string Left = "left";
        public const string Outer = "outer";
        public const string Right = "right";
        public const string Inner = "inner";
        public const string Join = "join";
        public const string On = "on";
        public const string Group = "group";
        public const string By = "by";
        public const string Or = "or";
        public const string And = "and";
    }
}
