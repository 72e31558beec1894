/*
 * Carries the global symbols and base modules that InLanguageModule passes into
 * FlowModule.FromProgram when building a module.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib;

public class ModuleContext
{
    public ModuleContext(IEnvironment<Symbol> globals, IEnvironment<IModule<Symbol>> baseModules)
    {
        Globals = globals;
        BaseModules = baseModules;
    }

    public IEnvironment<Symbol> Globals { get; }

    public IEnvironment<IModule<Symbol>> BaseModules { get; }
}
