namespace Engine.Scripting2.Syntax.Types;

/// <summary>
/// Higher values bind tighter. The numbering must stay ascending for comparisons between levels to
/// hold.
/// </summary>
internal enum TypeExpressionPrecedence
{
    Expression = 0,
    Function = 1,
    Union = 2,
    Unary = 3, // Sequence, Nullable, TypeOf, ReturnType
    Term = 4   // Identifier, Parens, Refinement, RecordLiteral
}
