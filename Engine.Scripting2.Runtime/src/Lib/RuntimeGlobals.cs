/*
 * Builds the one registry of library modules that scripts reach by name, plus the standard
 * environment. Module objects live in static fields, and the private constructor puts them into a
 * DictionaryEnvironment under their script names. Some of these names differ from the field names,
 * such as Trace for the logging module and Try for the try module. Several modules are LazyModule
 * wrappers whose factory lambdas read Globals.Instance.InLanguageModuleContext, so that context is
 * read only when a factory runs, not while this class's statics initialize. Static initializers
 * run in textual order, which is why Instance is declared after every module field.
 */
using Engine.Scripting2.Lib;
using Engine.Scripting2.Lib.Modules.ContextParams;
using Engine.Scripting2.Lib.Modules.Crypto;
using Engine.Scripting2.Lib.Modules.Csv;
using Engine.Scripting2.Lib.Modules.DateTime;
using Engine.Scripting2.Lib.Modules.FileSystem;
using Engine.Scripting2.Lib.Modules.Http;
using Engine.Scripting2.Lib.Modules.Json;
using Engine.Scripting2.Lib.Modules.LocalStorage;
using Engine.Scripting2.Lib.Modules.Logging;
using Engine.Scripting2.Lib.Modules.Math;
using Engine.Scripting2.Lib.Modules.Queryable;
using Engine.Scripting2.Lib.Modules.Record;
using Engine.Scripting2.Lib.Modules.Seq;
using Engine.Scripting2.Lib.Modules.Text;
using Engine.Scripting2.Lib.Modules.Unsafe;
using Engine.Scripting2.Lib.Modules.Xml;
using Engine.Scripting2.Runtime.Lib.ContextParams;
using Engine.Scripting2.Runtime.Lib.FileSystem;
using Engine.Scripting2.Runtime.Lib.HTTP;
using Engine.Scripting2.Runtime.Lib.Logging;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using System.Security.Cryptography;

namespace Engine.Scripting2.Runtime.Lib;

internal class RuntimeGlobals
{
    /// <summary>
    /// Runs once, from the Instance initializer. Every key maps to a static module field, and each
    /// field must already be assigned at this point or the dictionary would hold null.
    /// </summary>
    private RuntimeGlobals()
    {
        Modules = new DictionaryEnvironment<IModule<Value>>(new Dictionary<string, IModule<Value>>
        {
            ["Math"] = _mathModule,
            ["DateTime"] = _dateTimeModule,
            ["JSON"] = _jsonModule,
            ["CSV"] = _csvModule,
            ["Trace"] = _loggingModule,
            ["HTTP"] = _httpModule,
            ["Seq"] = _seqModule,
            ["Text"] = _textModule,
            ["Record"] = _recordModule,
            ["Queryable"] = _queryableModule,
            ["XML"] = _xmlModule,
            ["FileSystem"] = _fileSystemModule,
            ["Try"] = _tryModule,
            ["Crypto"] = _cryptoModule,
            ["LocalStorage"] = _localStorage,
            ["ContextParams"] = _contextParamsModule
        }, true);
    }

    /// <summary>
    /// Eager modules: each wraps its runtime implementation in a module class from the Lib.Modules
    /// namespaces as soon as the class's statics initialize.
    /// </summary>
    private static readonly IModule<Value> _mathModule = new MathModule<Value>(new RuntimeMathModule());
    private static readonly IModule<Value> _dateTimeModule = new DateTimeModule<Value>(new RuntimeDateTimeModule());
    private static readonly IModule<Value> _jsonModule = new JsonModule<Value>(new RuntimeJsonModule());
    private static readonly IModule<Value> _queryableModule = new QueryableModule<Value>(new RuntimeQueryableModule());
    private static readonly IModule<Value> _csvModule = new CsvModule<Value>(new RuntimeCsvModule());
    private static readonly IModule<Value> _seqModule = new SeqModule<Value>(new RuntimeSeqModule());
    private static readonly IModule<Value> _textModule = new TextModule<Value>(new RuntimeTextModule());
    private static readonly IModule<Value> _recordModule = new RecordModule<Value>(new RuntimeRecordModule());
    private static readonly IModule<Value> _loggingModule = new TraceModule<Value>(new RuntimeTraceModule());

    /// <summary>
    /// The factory builds an in-language module against the context held by Globals and converts it
    /// with its provider. Until LazyModule invokes the lambda, neither Globals.Instance nor the
    /// provider is touched.
    /// </summary>
    private static readonly IModule<Value> _xmlModule =
        new LazyModule<Value>(() => new XmlModule(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(XmlModuleProvider.Provide));

    private static readonly IModule<Value> _tryModule =
        new LazyModule<Value>(() => new TryModule(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(TryModuleProvider.Provide));

    private static readonly IModule<Value> _httpModule =
        new LazyModule<Value>(() => new HttpModule2(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(HttpModuleProvider.Instance.Provide, true));

    private static readonly IModule<Value> _fileSystemModule =
        new LazyModule<Value>(() => new FileSystemModule(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(FileSystemModuleProvider.Provide));

    private static readonly IModule<Value> _cryptoModule =
        new LazyModule<Value>(() => new CryptoModule(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(CryptoModuleProvider.Provide));
    
    private static readonly IModule<Value> _localStorage =
        new LazyModule<Value>(() => new LocalStorageModule(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(LocalStorageModuleProvider.Provide));

    private static readonly IModule<Value> _contextParamsModule =
        new LazyModule<Value>(() => new ContextParamsModule(Globals.Instance.InLanguageModuleContext)
            .ToRuntimeModule(ContextParamsModuleProvider.Instance.Provide));

    /// <summary>
    /// Must stay below all module fields. Moved above them, it would run the constructor before
    /// their initializers and register null modules.
    /// </summary>
    internal static RuntimeGlobals Instance { get; } = new();
    public IEnvironment<IModule<Value>> Modules { get; }

    /// <summary>
    /// Every call returns the same static Stdlib built over RuntimeStdlib.Instance. It is
    /// initialized after Instance, which works only because the constructor does not read it.
    /// </summary>
    public IEnvironment<Value> Environment => _std;

    private static readonly Stdlib<Value> _std =
        new(RuntimeStdlib.Instance);
}
