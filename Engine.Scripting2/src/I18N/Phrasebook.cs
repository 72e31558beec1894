/*
 * Presents a set of phrases as a module: each phrase becomes a symbol typed by its argument count,
 * while its module, type and type-container lookups are always empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.I18N;

public class Phrasebook : IModule<Symbol>, ITypeContainer
{
    public IEnvironment<Phrase> PhraseEnvironment { get; }
    public IEnvironment<Symbol> Environment { get; }
    public IEnvironment<IModule<Symbol>> Modules => EmptyEnvironment<IModule<Symbol>>.Instance;
    public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;
    public IEnvironment<ITypeContainer> TypeContainers => EmptyEnvironment<ITypeContainer>.Instance;

    public Phrasebook(IReadOnlyDictionary<string, Phrase> phrases)
    {
        Phrases = phrases;
        PhraseEnvironment = new DictionaryEnvironment<Phrase>(phrases, true);
        // Each symbol carries the phrase's '*' message, the default language code, or empty text
        // when it has none.
        Environment = PhraseEnvironment.Select(p =>
            ToType(p).ToSymbol(BuiltinOrigin.Instance, p.Message.GetOrNone("*").Otherwise(""))).Cache();
    }

    public IReadOnlyDictionary<string, Phrase> Phrases { get; }

    /// <summary>
    /// No arguments gives text; one argument n gives a function taking n; several, such as a and b,
    /// give a function taking a record args with fields a and b, all unknown primitives, returning
    /// text.
    /// </summary>
    private static Tau ToType(Phrase phrase)
    {
        if (phrase.Arguments.Count == 0) return Tau.Text;

        Tau argType = Tau.Unknown;
        string argName = "";

        if (phrase.Arguments.Count == 1)
        {
            argType = Tau.UnknownPrimitive;
            argName = phrase.Arguments[0];
        }
        else
        {
            argType = Tau.ClosedRecord(phrase.Arguments.Select(a => (a, Tau.UnknownPrimitive)).ToArray());
            argName = "args";
        }

        return Tau.Function(new FunctionSignatureBuilder().AddArgument(argName, argType).SetReturnType(Tau.Text).Build());
    }

    public static readonly string DefaultLangCode = "*";
}
