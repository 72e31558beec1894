/*
 * Gives access to named type constructors and nested named containers.
 */
namespace Engine.Scripting2.Typing;

public interface ITypeContainer
{
    IEnvironment<TypeConstructor> Types { get; }
    IEnvironment<ITypeContainer> TypeContainers { get; }
}
