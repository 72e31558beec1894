/*
 * Script module exposing two provide-bound functions: get takes text returning unknown, set takes
 * text and unknown returning null.
 */
namespace Engine.Scripting2.Lib.Modules.ContextParams;

public class ContextParamsModule(ModuleContext context) : InLanguageModule(context)
{
    protected override string Name => "ContextParams";

    protected override string Source =>
        """

            let get = provide<text -> unknown>('get');
            let set = provide<(text, unknown) -> null>('set');
        """;
}
