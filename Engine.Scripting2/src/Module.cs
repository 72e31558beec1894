#nullable disable
using Engine.Scripting2.Typing;

namespace Engine.Scripting2;

// Holds the runtime environment as well as the typechecking environment and any sub-modules.  
public class Module<T> : IModule<T>
{
	public Module(IEnvironment<T> environment, IEnvironment<TypeConstructor> types, IEnvironment<IModule<T>> modules)
	{
		Environment = environment;
		Types = types;
		Modules = modules;
	}

	public IEnvironment<T> Environment { get; }
	public IEnvironment<TypeConstructor> Types { get; }
	public IEnvironment<IModule<T>> Modules { get; }
	/// <summary>
	/// A module that is not an ITypeContainer maps to Some(null) rather than None, so the name
	/// still resolves.
	/// </summary>
	public IEnvironment<ITypeContainer> TypeContainers => Modules.Select(m => m as ITypeContainer);
}
