/*
 * Two-valued enum separating function names from module names.
 */
namespace Engine.Scripting2;

public enum QualifiedNameType
{
    Function,
    Module
}
