/*
 * Implements IRecordModuleImplementation<Tau> for typing only: every record operation returns
 * Tau.Function of the signature it receives, so each one yields that operation's function type and
 * nothing else.
 */
using Engine.Scripting2.Typing;


namespace Engine.Scripting2.Lib.Modules.Record;

/// <summary>
/// Holds no state, so its methods can be called in any order and the result depends only on the
/// signature passed in.
/// </summary>
internal class DesigntimeRecordModule : IRecordModuleImplementation<Tau>
{
    public Tau GetMembers(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau FromMembers(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau FromFunction(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau MapLabels(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau Map(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau MapValues(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau GetValue(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }
}
