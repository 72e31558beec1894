/*
 * Defines an in-language module named Try whose source declares a Result<T> record and a run
 * function that wraps the host-provided 'try' entry.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Unsafe;

public class TryModule(ModuleContext context) : InLanguageModule(context)
{
    protected override string Name => "Try";

    /// <summary>
    /// run casts the untyped host result to Result&lt;T&gt; without checking its shape.
    /// </summary>
    protected override string Source =>
        @"

            type Result<T> = { result: T?, error: text? }            

            private let _try = provide<(f: (() -> unknown)) -> unknown>('try');


            /** Returns a Result<T> where 'result' is the return value of the function if it succeeded,  or 'error' is set to the error message if it failed. */
            function run<T>(fn: () -> T): Result<T> {
                return unsafeCast<Result<T>>(_try(fn));
            }

        ";
}
