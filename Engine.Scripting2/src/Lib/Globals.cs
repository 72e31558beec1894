/*
 * Builds one shared set of environments for scripts: built-in function symbols plus named modules.
 * The constructor first turns the design-time standard library into symbols, then registers nine
 * typed host modules and freezes them into InLanguageModuleContext. Modules defined in script
 * source are then registered against that earlier context, so they see the built-ins and the nine
 * typed modules but not each other. Everything is finally frozen into Modules and ModuleContext.
 * GetSuggestedModule searches that final dictionary. GetAllModulePrintouts builds its own fresh
 * module instances to describe each module for the REPL.
 */
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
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
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;


namespace Engine.Scripting2.Lib;

public class Globals
{
    /// <summary>
    /// Created once by the static initializer; the constructor is private, so all callers share
    /// these environments.
    /// </summary>
    public static Globals Instance { get; } = new();

    /// <summary>
    /// Holds the built-ins and only the nine typed modules; the script-defined modules are built
    /// against it.
    /// </summary>
    public ModuleContext InLanguageModuleContext { get; }

    /// <summary>
    /// Holds the built-ins and every registered module, including the lazy and script-defined ones.
    /// </summary>
    public ModuleContext ModuleContext { get; }

    public IEnvironment<IModule<Symbol>> Modules { get; }

    /// <summary>
    /// Frozen snapshot of every registered module, keyed by the name scripts use; Modules wraps the
    /// same snapshot.
    /// </summary>
    private readonly FrozenDictionary<string, IModule<Symbol>> _moduleDict;

    /// <summary>
    /// Returns the key of a module whose environment defines functionName, or none if no module
    /// does. When several modules define the name, the result follows the frozen dictionary's
    /// enumeration order, which need not match registration order.
    /// </summary>
    public Maybe<string> GetSuggestedModule(string functionName)
    {
        return _moduleDict
            .Where(p => p.Value.Environment.Get(functionName).IsSome)
            .Select(p => p.Key)
            .FirstOrNone();
    }

    private Globals()
    {
        var globalOrigin = BuiltinOrigin.Instance;
        
        // Wraps the design-time standard library so each built-in's signature and documentation
        // can be read by name.
        var builtIns = new Stdlib<IFunctionSignature>(DesigntimeStdLib.Instance);

        // Each signature becomes a function type and then a symbol with the built-in origin; a
        // built-in with no documentation gets an empty string.
        Environment = builtIns
            .Select(Tau.Function)
            .Select((n, t) => t.ToSymbol(globalOrigin, builtIns.GetDocumentation(n).Otherwise("")))
            .Cache();

        // Filled in two stages: these typed modules first, the script-defined ones after
        // InLanguageModuleContext exists.
        Dictionary<string, IModule<Symbol>> b = new()
        {
            { "Math", new MathModule<Tau>(new DesignTimeMathModule()).Symbolize() },
            { "DateTime", new DateTimeModule<Tau>(new DesignTimeDateTimeModule()).Symbolize() },
            { "JSON", new JsonModule<Tau>(new DesignTimeJsonModule()).Symbolize() },
            { "CSV", new CsvModule<Tau>(new DesigntimeCsvModule()).Symbolize() },
            { "Trace", new TraceModule<Tau>(new DesigntimeTraceModule()).Symbolize() },
            { "Seq", new SeqModule<Tau>(new DesigntimeSeqModule()).Symbolize() },
            { "Text", new TextModule<Tau>(new DesigntimeTextModule()).Symbolize() },
            { "Record", new RecordModule<Tau>(new DesigntimeRecordModule()).Symbolize() },
            { "Queryable", new QueryableModule<Tau>(new DesigntimeQueryableModule()).Symbolize() },
        };

        // ToFrozenDictionary takes a snapshot here, so the entries added to b below never reach
        // this context. It reads Environment, so Environment must already be assigned.
        InLanguageModuleContext = new ModuleContext(Environment, new DictionaryEnvironment<IModule<Symbol>>(b.ToFrozenDictionary(), true));

        // The lambda reads InLanguageModuleContext through this when it runs, so the module is not
        // built during the constructor.
        b.Add("XML", new LazyModule<Symbol>(() => new XmlModule(InLanguageModuleContext).Module));
        b.Add("FileSystem", new LazyModule<Symbol>(() => new FileSystemModule(InLanguageModuleContext).Module));
        b.Add("LocalStorage", new LazyModule<Symbol>(() => new LocalStorageModule(InLanguageModuleContext).Module));
        b.Add("Try", new LazyModule<Symbol>(() => new TryModule(InLanguageModuleContext).Module));
        b.Add("HTTP", new LazyModule<Symbol>(() => new HttpModule2(InLanguageModuleContext).Module));
        b.Add("Crypto", new LazyModule<Symbol>(() => new CryptoModule(InLanguageModuleContext).Module));
        // Unlike the lazy entries above, ContextParams is built right away, inside the
        // constructor.
        FlowModule flowModule = new ContextParamsModule(InLanguageModuleContext).Module;
        b.Add("ContextParams", flowModule);

        // Second snapshot, now holding all sixteen entries; Add throws if a name is registered
        // twice.
        _moduleDict = b.ToFrozenDictionary();
        Modules = new DictionaryEnvironment<IModule<Symbol>>(_moduleDict, false);
        ModuleContext = new ModuleContext(Environment, Modules);
    }



    /// <summary>
    /// Assigned first in the constructor, before either module context reads it.
    /// </summary>
    public IEnvironment<Symbol> Environment { get; }

    /// <summary>
    /// Gets all module printouts for REPL display.
    /// </summary>
    public IEnumerable<LibraryPrintout> GetAllModulePrintouts()
    {
        // Iterator: nothing is built until enumeration, and each enumeration creates new module
        // instances. Typed modules are printed from their signatures by LibraryPrinter; the
        // standard library has no module name.
        yield return new LibraryPrintout(
        Maybe.None,
        LibraryPrinter.PrintLibrary(new Stdlib<IFunctionSignature>(DesigntimeStdLib.Instance)),
        "The standard library of built-in functions (no namespace required).");

        yield return new LibraryPrintout(
        "Seq",
        LibraryPrinter.PrintLibrary(new SeqModule<Tau>(new DesigntimeSeqModule())),
        "The Seq module provides functions for working with sequences (lists).");

        yield return new LibraryPrintout(
             "Math",
            LibraryPrinter.PrintLibrary(new MathModule<Tau>(new DesignTimeMathModule())),
        "The Math module provides functions for working with numbers.");

        yield return new LibraryPrintout(
            "DateTime",
            LibraryPrinter.PrintLibrary(new DateTimeModule<Tau>(new DesignTimeDateTimeModule())),
        "The DateTime module provides functions for working with dates and times.");

        yield return new LibraryPrintout(
            "JSON",
            LibraryPrinter.PrintLibrary(new JsonModule<Tau>(new DesignTimeJsonModule())),
        "The JSON module provides functions for working with JSON data.");

        yield return new LibraryPrintout(
             "CSV",
        LibraryPrinter.PrintLibrary(new CsvModule<Tau>(new DesigntimeCsvModule())),
        "The CSV module provides functions for working with CSV data.");

        yield return new LibraryPrintout(
            "Text",
            LibraryPrinter.PrintLibrary(new TextModule<Tau>(new DesigntimeTextModule())),
        "The Text module provides functions for working with text data.");

        yield return new LibraryPrintout(
            "Record",
            LibraryPrinter.PrintLibrary(new RecordModule<Tau>(new DesigntimeRecordModule())),
        "The Record module provides functions for creating and manipulating untyped records.");

        yield return new LibraryPrintout(
            "Queryable",
            LibraryPrinter.PrintLibrary(new QueryableModule<Tau>(new DesigntimeQueryableModule())),
        "Contains functions pertaining to the internal functioning of query providers; not usually consumed by applications directly.");

        // Script-defined modules are shown as their program source, built against
        // InLanguageModuleContext as in the constructor.
        yield return new LibraryPrintout(
            "XML",
            new XmlModule(InLanguageModuleContext).Module.Program.Source,
        "The XML module provides functions for reading and writing XML data.");

        yield return new LibraryPrintout(
            "FileSystem",
            new FileSystemModule(InLanguageModuleContext).Module.Program.Source,
        "The FileSystem module provides functions for reading and writing files.");

        yield return new LibraryPrintout(
            "LocalStorage",
            new LocalStorageModule(InLanguageModuleContext).Module.Program.Source,
        "The LocalStorage module provides functions for reading and writing local storage. It can only be used when running Client-side, not on a Connector.");

        yield return new LibraryPrintout(
            "Try",
            new TryModule(InLanguageModuleContext).Module.Program.Source,
        "The Try module provides a function for handling errors.");

        yield return new LibraryPrintout(
            "HTTP",
            new HttpModule2(InLanguageModuleContext).Module.Program.Source,
        "The HTTP module provides functions for making HTTP requests.");

        yield return new LibraryPrintout(
            "Crypto",
            new CryptoModule(InLanguageModuleContext).Module.Program.Source,
        "The Crypto module provides functions for hashing and encryption.");

        yield return new LibraryPrintout(
            "ContextParams",
            new ContextParamsModule(InLanguageModuleContext).Module.Program.Source,
        "The ContextParams module provides functions for getting and setting Context Parameters: function parameters which are passed invisibly through the context.");

        // Trace is listed last here, although it is registered among the typed modules.
        yield return new LibraryPrintout(
            "Trace",
            LibraryPrinter.PrintLibrary(new TraceModule<Tau>(new DesigntimeTraceModule())),
        "The Trace module provides functions for logging trace messages. Use in conjunction with the 'do' keyword: do Trace.log('message');");
    }
}
