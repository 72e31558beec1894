/*
 * The two directions an ordering field can take.
 */
namespace Engine.Scripting2.Syntax;

public enum SortDirection
{
    Asc,
    Desc
}
