/*
 * Shared type container with no types and no nested containers, both backed by the empty
 * environments.
 */
namespace Engine.Scripting2.Typing;

internal class EmptyTypeContainer : ITypeContainer {
    public static EmptyTypeContainer Instance { get; } = new EmptyTypeContainer();

    private EmptyTypeContainer() { }

    public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;

    public IEnvironment<ITypeContainer> TypeContainers => EmptyEnvironment<ITypeContainer>.Instance;
}
