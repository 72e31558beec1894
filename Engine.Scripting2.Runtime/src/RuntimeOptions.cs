/*
 * Holds the host services a script runtime can use (HTTP sending, trace logging, file system,
 * local storage, cryptography) and a call-depth limit, as an immutable object. Each With method
 * builds a new instance through the protected constructor, passing along the current HTTP sender,
 * logger, file system, cryptography provider, local storage and call depth with one of them
 * replaced, so a shared instance such as Default never changes. Optional services stay null until
 * set. The Require methods turn a missing file system or local storage into an
 * InvalidOperationException at the point of use.
 */
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.ContextParams;
using Engine.Scripting2.Runtime.Lib.Cryptography;
using Engine.Scripting2.Runtime.Lib.FileSystem;
using Engine.Scripting2.Runtime.Lib.Logging;
using Engine.Scripting2.Runtime.Lib.LocalStorage;

namespace Engine.Scripting2.Runtime;

public class RuntimeOptions
{
    /// <summary>
    /// Shared instance built by the parameterless constructor: no optional services, the default
    /// cryptography provider and a call depth of 1000.
    /// </summary>
    public static readonly RuntimeOptions Default = new();

    public RuntimeOptions()
    {
    }

    /// <summary>
    /// Property initialisers run before this body, so these assignments replace the default
    /// cryptography provider and call depth with the values passed in.
    /// </summary>
    protected RuntimeOptions(IHttpSender? httpSender, ITraceLogger? logger, IFileSystem? fileSystem, ICryptographyProvider cryptographyProvider, ILocalStorage? localStorage, int maxCallDepth)
    {
        this.HttpSender = httpSender;
        this.Logger = logger;
        this.FileSystem = fileSystem;
        this.CryptographyProvider = cryptographyProvider;
        this.LocalStorage = localStorage;
        this.MaxCallDepth = maxCallDepth;
    }

    public IHttpSender? HttpSender { get; }

    public ITraceLogger? Logger { get; }

    public IFileSystem? FileSystem { get; }

    public ILocalStorage? LocalStorage { get; }

    public IContextParams? ContextParams { get; }

    public ICryptographyProvider CryptographyProvider { get; } = new DefaultCryptographyProvider();

    /// <summary>
    /// For callers that cannot proceed without a file system: on Default, FileSystem is null, so
    /// this throws instead of returning.
    /// </summary>
    public IFileSystem RequireFileSystem()
    {
        return this.FileSystem ?? throw new InvalidOperationException("No file system provider has been configured for this runtime.");
    }

    /// <summary>
    /// Same contract as RequireFileSystem, for the local storage provider.
    /// </summary>
    public ILocalStorage RequireLocalStorage()
    {
        return this.LocalStorage ?? throw new InvalidOperationException("No local storage provider has been configured for this runtime.");
    }

    public RuntimeOptions WithHttpSender(IHttpSender httpSender)
    {
        return new RuntimeOptions(httpSender, this.Logger, this.FileSystem, this.CryptographyProvider, this.LocalStorage, this.MaxCallDepth);
    }

    public RuntimeOptions WithLogger(ITraceLogger logger)
    {
        return new RuntimeOptions(this.HttpSender, logger, this.FileSystem, this.CryptographyProvider, this.LocalStorage, this.MaxCallDepth);
    }

    public RuntimeOptions WithFileSystem(IFileSystem fileSystem)
    {
        return new RuntimeOptions(this.HttpSender, this.Logger, fileSystem, this.CryptographyProvider, this.LocalStorage, this.MaxCallDepth);
    }

    public RuntimeOptions WithLocalStorage(ILocalStorage localStorage)
    {
        return new RuntimeOptions(this.HttpSender, this.Logger, this.FileSystem, this.CryptographyProvider, localStorage, this.MaxCallDepth);
    }

    public RuntimeOptions WithCryptographyProvider(ICryptographyProvider cryptographyProvider)
    {
        return new RuntimeOptions(this.HttpSender, this.Logger, this.FileSystem, cryptographyProvider, this.LocalStorage, this.MaxCallDepth);
    }

    /// <summary>
    /// Initial value of MaxCallDepth, so any instance never given WithMaxCallDepth keeps a limit of
    /// 1000.
    /// </summary>
    public const int DefaultMaxCallDepth = 1000;

    /// <summary>
    /// Example: Default.WithMaxCallDepth(50) returns a new instance with a limit of 50, while
    /// Default still reports 1000.
    /// </summary>
    public RuntimeOptions WithMaxCallDepth(int maxCallDepth)
    {
        return new RuntimeOptions(this.HttpSender, this.Logger, this.FileSystem, this.CryptographyProvider, this.LocalStorage, maxCallDepth);
    }

    /// <summary>
    /// Maximum script-level call depth before a runtime error is raised, instead of letting a
    /// deep recursion overflow the underlying call stack.
    /// </summary>
    public int MaxCallDepth { get; } = DefaultMaxCallDepth;
}
