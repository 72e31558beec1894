using Xunit;
using Connector.EdgeService.EngineScripting.Sftp;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Lib.Modules.FileSystem;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.FileSystem;

namespace Engine.Scripting2.Runtime.Tests;

/// <summary>
/// Runs a script the way the designer's PlaygroundForm does on "Run": the FileSystem and SFTP
/// modules are made runtime modules, the script is parsed as a program and evaluated with the
/// saved variables and the runtime options, and the result is printed as the results view shows it.
/// </summary>
internal static class Playground
{
    public static async Task<Maybe<Value>> Run(string source, ISftp sftp = null, RuntimeOptions options = null, IEnvironment<Value> variables = null, params (string Name, IModule<Value> Module)[] hostModules)
    {
        var runtimeModules = new MutableDictionaryEnvironment<IModule<Value>>();
        foreach (var (name, module) in hostModules)
        {
            runtimeModules.Write(name, module);
        }

        runtimeModules.Write("FileSystem", new FileSystemModule(Globals.Instance.ModuleContext).ToRuntimeModule(FileSystemModuleProvider.Provide));
        runtimeModules.Write("SFTP", new SftpModule(Globals.Instance.ModuleContext).ToRuntimeModule(new SftpModuleProvider(sftp ?? new InMemorySftp()).Provide));

        var program = ExpressionParser.Instance.ParseProgram(source);
        Assert.Empty(program.ParseErrors);

        return await Evaluator.Run(program, variables ?? EmptyEnvironment<Value>.Instance, runtimeModules, options ?? RuntimeOptions.Default);
    }

    public static async Task<string> Print(string source, ISftp sftp = null, RuntimeOptions options = null, params (string Name, IModule<Value> Module)[] hostModules)
    {
        var result = await Run(source, sftp, options, null, hostModules);
        Assert.True(result.TryGetValue(out var value), "the script returned no value");
        return (await value.ToPrintedExpression(int.MaxValue)).Otherwise("<unprintable>").Replace("\r\n", "\n");
    }
}
