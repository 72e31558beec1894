/*
 * Defers building a module until any environment is first read; each property forwards to the
 * factory's module, which Lazy creates once and caches.
 */
using Engine.Scripting2.Typing;
using System;

namespace Engine.Scripting2.Lib;

public class LazyModule<T> : IModule<T>, ITypeContainer
{
    private readonly Lazy<IModule<T>> _lazy;

    public LazyModule(Func<IModule<T>> factory)
    {
        _lazy = new Lazy<IModule<T>>(factory);
    }

    public IEnvironment<T> Environment => _lazy.Value.Environment;
    public IEnvironment<IModule<T>> Modules => _lazy.Value.Modules;
    public IEnvironment<TypeConstructor> Types => _lazy.Value.Types;
    public IEnvironment<ITypeContainer> TypeContainers => _lazy.Value.TypeContainers;
}
