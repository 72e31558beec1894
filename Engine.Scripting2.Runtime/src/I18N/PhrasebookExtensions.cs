/*
 * Turns a phrasebook into a runtime module for one language, and checks message patterns with the
 * MessageFormat parser. Each phrase becomes a value in the module's environment. A phrase with no
 * arguments becomes a plain text value. Any other phrase becomes a one-argument function that
 * formats its message when called. The module exposes values only: its module, type and
 * type-container environments are empty.
 */
using Engine.Scripting2.Typing;
using Jeffijoe.MessageFormat;
using Jeffijoe.MessageFormat.Parsing;

namespace Engine.Scripting2.Runtime.I18N;

public static class PhrasebookExtensions
{
    public static IModule<Value> ToRuntimeModule(this Engine.Scripting2.I18N.Phrasebook phrasebook, string lang) => new RuntimePhrasebookModule(phrasebook, lang);

    /// <summary>
    /// Parses the pattern and discards the result, so all that matters is whether parsing throws;
    /// any exception becomes false with its message, and success leaves errorMessage empty.
    /// </summary>
    public static bool IsValidMessage(this Engine.Scripting2.I18N.Phrasebook phrasebook, string message, out string errorMessage)
    {
        try
        {
            var parser = new PatternParser(new LiteralParser());
            parser.Parse(new(message));
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
            return false;
        }

        errorMessage = string.Empty;
        
        return true;
    }

    class RuntimePhrasebookModule : IModule<Value>
    {
        public RuntimePhrasebookModule(Engine.Scripting2.I18N.Phrasebook phrasebook, string lang)
        {
            Phrasebook = phrasebook;
            // The language is bound at construction, so a module for another language needs its
            // own instance.
            Environment = phrasebook.PhraseEnvironment.Select(p => ToValue(p, lang)).Cache();
        }

        public Engine.Scripting2.I18N.Phrasebook Phrasebook { get; }

        public IEnvironment<Value> Environment { get; }
        public IEnvironment<IModule<Value>> Modules => EmptyEnvironment<IModule<Value>>.Instance;
        public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;
        public IEnvironment<ITypeContainer> TypeContainers => EmptyEnvironment<ITypeContainer>.Instance;

        private static Value ToValue(Engine.Scripting2.I18N.Phrase phrase, string lang)
        {
            var message = phrase.GetMessage(lang);

            if (phrase.Arguments.Count == 0)
            {
                return Value.CreateText(message);
            }

            return new Values.FunctionValue(new FuncFunctionImplementation(
                FunctionSignature,
                (args, _, _) => new ValueTask<Value>(ToValue(message, phrase.Arguments, args[0]))
            ));
        }
        
        private static readonly IFunctionSignature FunctionSignature = new FunctionSignatureBuilder()
            .AddArgument((Maybe<string>)"arg", Tau.Unknown)
            .SetReturnType(Tau.Text)
            .Build();

        private static Value ToValue(string message, IReadOnlyList<string> argNames, Value arg)
        {
            // A record argument supplies every named placeholder; any other value binds to the
            // first argument name, which exists because zero-argument phrases returned earlier.
            // With message 'Hello {who}' and arguments [who], calling with text 'World' formats to
            // 'Hello World'.
            IReadOnlyDictionary<string, Value> args = arg.IsRecord(out var record)
                ? record
                : new Dictionary<string, Value>
                {
                    { argNames[0], arg }
                };

            return Value.CreateText(MessageFormatter.Format(
                message,
                args.ToDictionary(kvp => kvp.Key, kvp => ToNativeObject(kvp.Value))
            ));
        }

        /// <summary>
        /// Values the visitor cannot convert reach the formatter as an empty string.
        /// </summary>
        private static object ToNativeObject(Value value) => value
            .Accept(ValueToNativeTypeVisitor.Instance)
            .Otherwise("");
    }
}
