/*
 * Runs a program using the interpreter's own default value as the context, which the constraint T
 * : TContext permits.
 */
namespace Engine.Scripting2.Syntax;

public static class DefaultProgramInterpreterExtensions
{
    public static T Run<T, TContext>(this DefaultProgramInterpreter<T, TContext> interpreter, Programs.Program program)
        where T : TContext
        => interpreter.Run(program, (TContext)(object)interpreter.DefaultValue);
}
