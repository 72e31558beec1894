/*
 * Holds a single shared constant, the default pretty-printing width of 36.
 */
namespace Engine.Scripting2.Printing;

public static class PrettyPrinting
{
    public const int DefaultWidth = 36;
}
