/*
 * Exposes the script file-system functions. Provide maps a function name to a delegate. Each
 * delegate reads its positional arguments and turns an optional trailing options record into typed
 * settings through the Resolve helpers. It then forwards the work to the file system returned by
 * context.Options.RequireFileSystem(). Results come back as script Values: booleans, text paths,
 * sequences of paths or names, and records holding filename and data for binary and PDF output.
 * Option keys and the default UTF-8 encoding are static fields shared by several functions.
 */
using System.Text;
using Engine.Scripting2.Runtime.Util;

namespace Engine.Scripting2.Runtime.Lib.FileSystem;

/// <summary>
/// Provides the functions for the <c>file-system</c> module.
/// </summary>
public static class FileSystemModuleProvider
{
    /// <summary>
    /// Passing false means writes with this encoding emit no byte-order mark. It is the fallback
    /// whenever no encoding option is given.
    /// </summary>
    static readonly Encoding Utf8NoBomEncoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
    const string EncodingOptionKey = "encoding";
    const string OverwriteOptionKey = "overwriteIfExist";
    /// <summary>
    /// Default page margin, used for each side the margin options leave out or give a value that
    /// cannot be read as a number.
    /// </summary>
    const decimal DefaultMargin = 72M;
    const string RecursiveOptionKey = "recursive";

    /// <summary>
    /// The lambdas are static, so none of them captures state, and the same name always maps to the
    /// same behaviour. An unknown name throws InvalidOperationException when the function is looked
    /// up, not when it is called.
    /// </summary>
    public static Func<IReadOnlyCollection<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        return name switch
        {
            "directoryExists" => static (args, context) => DirectoryExists(args, context),
            "createDirectory" => static (args, context) => CreateDirectory(args, context),
            "deleteDirectory" => static (args, context) => DeleteDirectory(args, context),
            "getDirectories" => static (args, context) => GetDirectories(args, context),
            "getSubDirectoryNames" => static (args, context) => GetSubDirectoryNames(args, context),
            "writeText" => static (args, context) => WriteText(args, context),
            "writeBinary" => static (args, context) => WriteBinary(args, context),
            "readText" => static (args, context) => ReadText(args, context),
            "readLines" => static (args, context) => ReadLines(args, context),
            "readBinary" => static (args, context) => ReadBinary(args, context),
            "getFiles" => static (args, context) => GetFiles(args, context),
            "getFileNames" => static (args, context) => GetFileNames(args, context),
            "moveFile" => static (args, context) => MoveFile(args, context),
            "copyFile" => static (args, context) => CopyFile(args, context),
            "deleteFile" => static (args, context) => DeleteFile(args, context),
            "fileExists" => static (args, context) => FileExists(args, context),
            "addFolderToZip" => static (args, context) => AddFolderToZip(args, context),
            "extractFromZip" => static (args, context) => ExtractFromZip(args, context),
            "combinePath" => static (args, context) => CombinePath(args, context),
            "appendText" => static (args, context) => AppendText(args, context),
            "convertHtmlToPdf" => static (args, context) => ConvertHtmlToPdf(args, context),
            "mergePdfs" => static (args, context) => MergePdfs(args, context),
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'")
        };
    }
    // Function implementations
    static ValueTask<Value> DirectoryExists(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        // A first argument that is not text becomes an empty path, which is passed to the file
        // system unchanged.
        var directoryPath = args.First().ToText().Otherwise("");
        return Value.CreateBoolean(context.Options.RequireFileSystem().DirectoryExists(directoryPath)).ToValueTask();
    }
    static ValueTask<Value> CreateDirectory(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var directoryPath = args.First().ToText().Otherwise("");
        // An empty path skips the file system entirely and returns the empty text. Otherwise the
        // text the file system returns is passed back.
        return Value.CreateText(!string.IsNullOrEmpty(directoryPath) ? context.Options.RequireFileSystem().CreateDirectory(directoryPath) : directoryPath).ToValueTask();
    }
    static ValueTask<Value> DeleteDirectory(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var directoryPath = arguments[0].ToText().Otherwise("");
        // A missing directory returns false before the options argument is read, so this early
        // exit does not inspect it.
        if (!context.Options.RequireFileSystem().DirectoryExists(directoryPath)) return Value.CreateBoolean(false).ToValueTask();

        arguments[1].ToRecord().TryGetValue(out var optionalParameter);

        // This uses the key "deleteSubdirectories" rather than RecursiveOptionKey. Leaving it out
        // gives a non-recursive delete.
        var recursive = ResolveBoolOptions(optionalParameter, "deleteSubdirectories");

        return Value.CreateBoolean(context.Options.RequireFileSystem().DeleteDirectory(directoryPath, recursive)).ToValueTask();
    }
    static ValueTask<Value> GetDirectories(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var path = arguments[0].ToText().Otherwise("");

        arguments[1].ToRecord().TryGetValue(out var optionalParameters);

        // Without a "pattern" option the search pattern is "*". Without "recursive" only the top
        // level is listed.
        var searchPattern = ResolveSearchPattern(optionalParameters);

        var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);

        return Value.CreateSequence(context.Options.RequireFileSystem().GetDirectories(path, searchPattern, recursive).Select(Value.CreateText).ToArray()).ToValueTask();
    }
    static ValueTask<Value> GetSubDirectoryNames(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var path = arguments[0].ToText().Otherwise("");

        arguments[1].ToRecord().TryGetValue(out var optionalParameters);
        var searchPattern = ResolveSearchPattern(optionalParameters);

        // The search is always non-recursive, and each full path is reduced by
        // FileSystemModuleHelper.GetFileName. Unlike GetDirectories, the result holds names rather
        // than paths.
        return Value.CreateSequence(
                context.Options.RequireFileSystem().GetDirectories(
                        path,
                        searchPattern,
                        recursive: false)
                    .Select(path => Value.CreateText(FileSystemModuleHelper.GetFileName(path)))
                    .ToArray())
            .ToValueTask();
    }
    static async ValueTask<Value> WriteBinary(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        // The overwrite check in ResolveWriteArguments runs before the content check. An existing
        // file with overwrite off throws an IO error even when the content is not binary.
        var (filepath, _, _, content) = ResolveWriteArguments(args, context);


        if (!content.IsBinary(out var binary))
        {
            throw new FunctionException("Unsupported content type. Only binary is supported.");
        }

        // The stream is disposed when the method returns, after Write has consumed it.
        using var contentStream = await binary.Read();

        context.Options.RequireFileSystem().Write(filepath, contentStream);

        return Value.CreateBoolean(true);
    }
    static async ValueTask<Value> WriteText(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var (filepath, optionalParameters, _, content) = ResolveWriteArguments(args, context);

        // Only an explicit "encoding" option is resolved. Without it the text is written as UTF-8
        // with no byte-order mark.
        var encodingType = optionalParameters.TryGetMember(EncodingOptionKey, out _)
            ? ResolveEncodingOptions(optionalParameters, EncodingOptionKey)
            : Utf8NoBomEncoding;


        if (content.IsText(out var text))
        {
            context.Options.RequireFileSystem().Write(filepath, text, encodingType);
        }
        else if (content.IsSequence(out var sequence))
        {
            // A sequence is run through Coerce.ToText and collected into an array before the
            // single Write call.
            var textArray = await sequence
                .Choose(Coerce.ToText)
                .ToArrayAsync();

            context.Options.RequireFileSystem().Write(filepath, textArray, encodingType);
        }
        else
        {
            // Content that is neither text nor a sequence throws only after the overwrite check in
            // ResolveWriteArguments has passed.
            throw new FunctionException("Unsupported content type. Only text and sequence of text is supported.");
        }


        return Value.CreateBoolean(true);
    }
    static ValueTask<Value> ReadText(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var filepath = arguments[0].ToText().Otherwise("");

        arguments[1].ToRecord().TryGetValue(out var optionalParameters);
        // The encoding name must match a case exactly, so "utf-8" throws while "UTF-8" works. A
        // missing option gives UTF-8 without a byte-order mark.
        var encoding = ResolveEncodingOptions(optionalParameters, EncodingOptionKey);

        return Value.CreateText(context.Options.RequireFileSystem().ReadText(filepath, encoding)).ToValueTask();
    }
    static ValueTask<Value> ReadLines(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var filepath = arguments[0].ToText().Otherwise("");

        arguments[1].ToRecord().TryGetValue(out var optionalParameters);
        var encoding = ResolveEncodingOptions(optionalParameters, EncodingOptionKey);

        // The file system's lines are materialised into an array, so the returned sequence holds
        // all lines at once.
        return Value.CreateSequence(context.Options.RequireFileSystem().ReadLines(filepath, encoding).Select(Value.CreateText).ToArray()).ToValueTask();
    }
    static ValueTask<Value> ReadBinary(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var filepath = args.First().ToText().Otherwise("");

        // The whole file is read into an InMemoryBinary, and the result's "filename" holds only
        // the last path segment. For example, "dir/report.bin" gives "report.bin".
        var binary = new InMemoryBinary(context.Options.RequireFileSystem().ReadBinary(filepath));

        var fileName = FileSystemModuleHelper.GetFileName(filepath);

        return Value.CreateRecord(new Record(new System.Collections.Generic.Dictionary<string, Value>
        {
            { "filename", Value.CreateText(fileName) },
            { "data", Value.CreateBinary(binary) }
        })).ToValueTask();
    }
    static ValueTask<Value> GetFiles(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var path = arguments[0].ToText().Otherwise("");

        arguments[1].ToRecord().TryGetValue(out var optionalParameters);
        var searchPattern = ResolveSearchPattern(optionalParameters);
        var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);

        // The paths come back as the file system returns them, across subdirectories when
        // "recursive" is true.
        return Value.CreateSequence(context.Options.RequireFileSystem().GetFiles(path, searchPattern, recursive).Select(Value.CreateText).ToArray()).ToValueTask();
    }
    static ValueTask<Value> GetFileNames(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var path = arguments[0].ToText().Otherwise("");

        arguments[1].ToRecord().TryGetValue(out var optionalParameters);
        var searchPattern = ResolveSearchPattern(optionalParameters);

        // Like GetSubDirectoryNames, this is always non-recursive and returns bare file names.
        return Value.CreateSequence(
                context.Options.RequireFileSystem().GetFiles(
                        path,
                        searchPattern,
                        recursive: false)
                    .Select(path => Value.CreateText(FileSystemModuleHelper.GetFileName(path)))
                    .ToArray())
            .ToValueTask();
    }
    static ValueTask<Value> MoveFile(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var source = arguments[0].ToText().Otherwise("");
        var destination = arguments[1].ToText().Otherwise("");

        arguments[2].ToRecord().TryGetValue(out var optionalParameters);

        // Overwrite is off unless "overwriteIfExist" is present and coerces to true. The file
        // system's boolean result is returned as is.
        var overwritePolicy = ResolveBoolOptions(optionalParameters, OverwriteOptionKey);

        return Value.CreateBoolean(context.Options.RequireFileSystem().MoveFile(source, destination, overwritePolicy))
            .ToValueTask();
    }
    static ValueTask<Value> CopyFile(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var source = arguments[0].ToText().Otherwise("");
        var destination = arguments[1].ToText().Otherwise("");

        arguments[2].ToRecord().TryGetValue(out var optionalParameters);
        // The overwrite default matches MoveFile: false when the option is missing or cannot be
        // coerced to a boolean.
        var overwritePolicy = ResolveBoolOptions(optionalParameters, OverwriteOptionKey);

        return Value.CreateBoolean(context.Options.RequireFileSystem().CopyFile(source, destination, overwritePolicy)).ToValueTask();
    }
    static ValueTask<Value> DeleteFile(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var fileName = args.First().ToText().Otherwise("");
        // A missing file returns false without calling DeleteFile. Otherwise the file system's
        // result is returned.
        if (!context.Options.RequireFileSystem().FileExists(fileName)) return Value.CreateBoolean(false).ToValueTask();

        return Value.CreateBoolean(context.Options.RequireFileSystem().DeleteFile(fileName)).ToValueTask();
    }
    static ValueTask<Value> FileExists(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var filePath = args.First().ToText().Otherwise("");
        return Value.CreateBoolean(context.Options.RequireFileSystem().FileExists(filePath)).ToValueTask();
    }
    static ValueTask<Value> AddFolderToZip(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var directoryName = arguments[0].ToText().Otherwise("");
        var zipFileName = arguments[1].ToText().Otherwise("");

        arguments[2].ToRecord().TryGetValue(out var optionalParameters);

        // Without a valid "replaceMode" the mode is Always, so an existing ZIP is deleted and
        // rebuilt. The mode name is matched case-insensitively.
        var zipReplaceMode = ResolveReplaceMode(optionalParameters, "replaceMode");
        var zipCompressionLevel = ResolveCompressionLevel(optionalParameters, "compressionLevel");

        if (context.Options.RequireFileSystem().FileExists(zipFileName))
        {
            // This only runs when the target ZIP exists. With no existing file, every mode goes
            // straight to creating the archive.
            switch (zipReplaceMode)
            {
                case ZipReplaceModes.Never:
                    // Never does not create an archive. It returns this message text in place of
                    // the result of AddFolderToZip.
                    return Value.CreateText($"ZIP file '{zipFileName}' already exists").ToValueTask();
                case ZipReplaceModes.ReportError:
                    // This throws an IO exception, so the break after it is not reached in
                    // practice.
                    FileSystemModuleHelper.ThrowIoException(
                        $"ZIP file '{zipFileName}' already exists and replace mode is ReportError");
                    break;
                case ZipReplaceModes.Always:
                // Newer is handled exactly like Always: the existing archive is deleted without
                // comparing anything.
                case ZipReplaceModes.Newer:
                    context.Options.RequireFileSystem().DeleteFile(zipFileName);
                    break;
                // Any other mode value leaves the existing file in place and goes on to
                // AddFolderToZip.
                default:
                    break;
            }
        }

        return Value.CreateText(context.Options.RequireFileSystem().AddFolderToZip(directoryName, zipFileName, zipCompressionLevel)).ToValueTask();
    }
    static ValueTask<Value> ExtractFromZip(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var zipFileName = arguments[0].ToText().Otherwise("");
        var destinationDirectoryName = arguments[1].ToText().Otherwise("");

        arguments[2].ToRecord().TryGetValue(out var optionalParameters);

        var overwritePolicy = ResolveBoolOptions(optionalParameters, OverwriteOptionKey);

        // The destination directory is created first, so extraction into a path that does not
        // exist yet can proceed.
        if (!context.Options.RequireFileSystem().DirectoryExists(destinationDirectoryName))
        {
            context.Options.RequireFileSystem().CreateDirectory(destinationDirectoryName);
        }

        return Value.CreateBoolean(context.Options.RequireFileSystem().ExtractFromZip(zipFileName, destinationDirectoryName, overwritePolicy)).ToValueTask();
    }
    static async ValueTask<Value> CombinePath(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {


        // The emptiness check runs before empty strings are filtered out. A sequence such as ["",
        // ""] passes it and reaches CombinePath as an empty array.
        if (!args.ToList()[0].IsSequence(out var sequence) || !await sequence.AnyAsync())
        {
            throw new System.ArgumentException("Expected a non-empty sequence of text as the only argument.");
        }

        // Empty segments are dropped. For example, ["root", "", "file.txt"] is combined as
        // ["root", "file.txt"].
        var textSequence = await sequence
            .Choose(Coerce.ToText)
            .Where(s => !string.IsNullOrEmpty(s))
            .ToArrayAsync();

        return Value.CreateText(context.Options.RequireFileSystem().CombinePath(textSequence));
    }
    static async ValueTask<Value> AppendText(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {

        var arguments = args.ToList();
        var content = arguments[1];

        // The options are read before the path, but the order has no effect because both come from
        // fixed positions. Unlike the write functions, appending does no overwrite check.
        arguments[2].ToRecord().TryGetValue(out var optionalEncoding);
        var path = arguments[0].ToText().Otherwise("");

        var encodingType = optionalEncoding.TryGetMember(EncodingOptionKey, out _)
            ? ResolveEncodingOptions(optionalEncoding, EncodingOptionKey)
            : Utf8NoBomEncoding;

        // Text and sequence content follow the same branches as WriteText, but call Append so
        // existing content is kept.
        if (content.IsText(out var text))
        {
            context.Options.RequireFileSystem().Append(path, text, encodingType);
        }
        else if (content.IsSequence(out var sequence))
        {
            var textArray = await sequence
                .Choose(Coerce.ToText)
                .ToArrayAsync();

            context.Options.RequireFileSystem().Append(path, textArray, encodingType);
        }
        else
        {
            throw new FunctionException("Unsupported content type. Only text and sequence of texts are supported.");
        }

        return Value.CreateBoolean(true);
    }
    static ValueTask<Value> ConvertHtmlToPdf(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {

        var arguments = args.ToList();
        var filename = arguments[0].ToText().Otherwise("");
        var html = arguments[1].ToText().Otherwise("");

        // One options record feeds all three resolvers: "css", "layout" and "margin".
        arguments[2].ToRecord().TryGetValue(out var o);

        var css = ResolveCssString(o);
        var pdfMetadata = ResolveLayout(o);
        // The metadata is passed by ref so the four margin fields are set on this same
        // pdfMetadata. The returned copy is not needed.
        ResolveMargin(o, ref pdfMetadata);

        var binary = new InMemoryBinary(context.Options.RequireFileSystem().ConvertHtmlToPdf(filename, html, css, pdfMetadata));
        // Unlike ReadBinary, "filename" here is the first argument exactly as given, with no path
        // stripping.
        return Value.CreateRecord(new Record(new System.Collections.Generic.Dictionary<string, Value>
        {
            { "filename", Value.CreateText(filename) },
            { "data", Value.CreateBinary(binary) }
        })).ToValueTask();
    }
    static ValueTask<Value> MergePdfs(IReadOnlyCollection<Value> args, IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var resultFilename = arguments[0].ToText().Otherwise("");

        // The second and third arguments each must be a record with binary "data" and optional
        // "startPage" and "endPage".
        var firstPdf = ResolveSourcePdf(arguments[1]);
        var secondPdf = ResolveSourcePdf(arguments[2]);

        // Negative page numbers are clamped to 0 here, and a request that would merge no pages is
        // rejected before the file system is called.
        ValidatePdfPageRanges(ref firstPdf, ref secondPdf);

        var binary = new InMemoryBinary(
            context.Options.RequireFileSystem().MergePdfs(resultFilename, firstPdf, secondPdf));

        return Value.CreateRecord(new Record(new System.Collections.Generic.Dictionary<string, Value>
        {
            { "filename", Value.CreateText(resultFilename) },
            { "data", Value.CreateBinary(binary) }
        })).ToValueTask();
    }

    // Helper methods
    static PdfMergeContext ResolveSourcePdf(Value pdfValue)
    {
        pdfValue.ToRecord().TryGetValue(out var optionalParameters);

        // A missing "data" member and a non-binary one are rejected with the same message.
        if (!optionalParameters.TryGetMember("data", out var binaryValue) || !binaryValue.IsBinary(out var binary))
        {
            throw new FunctionException("Unsupported content type. Only binary is supported.");
        }

        // A missing or non-numeric "startPage" or "endPage" becomes 0. For example, {data: b,
        // endPage: 3} yields StartPage 0 and EndPage 3.
        var startPage = Coerce.ToNumber(optionalParameters.TryGetMember("startPage", out var s) ? s : Value.CreateNumber(0)).Otherwise(0);
        var endPage = Coerce.ToNumber(optionalParameters.TryGetMember("endPage", out var e) ? e : Value.CreateNumber(0)).Otherwise(0);

        // Data keeps the original Value rather than the unwrapped binary.
        return new PdfMergeContext
        {
            Data = binaryValue, StartPage = startPage, EndPage = endPage
        };
    }
    static string ResolveSearchPattern(Record optionalParameters)
    {
        // A "pattern" that is not text also falls back to "*", which matches every entry.
        return optionalParameters.TryGetMember("pattern", out var pattern)
            ? pattern.ToText().Otherwise("*")
            : "*";
    }
    static bool ResolveBoolOptions(Record optionalParameter, string key)
    {
        // True only when the key exists and coerces to true. A missing key or a value that cannot
        // be coerced gives false. For example, {recursive: true} gives true and {} gives false.
        return optionalParameter.TryGetMember(key, out var deleteSubdirectoryValue)
               && Coerce.ToBoolean(deleteSubdirectoryValue).Otherwise(false);
    }
    static Encoding ResolveEncodingOptions(Record optionalEncoding, string key)
    {
        if (optionalEncoding.TryGetMember(key, out var encoding))
        {
            // A non-text value gives a null name, which falls to the default case and throws
            // "Unsupported encoding: ''".
            var encodingName = encoding.ToText().TryGetValue(out var name) ? name : null;
            return encodingName switch
            {
                "UTF-8" => Utf8NoBomEncoding,
                "UTF-16" => Encoding.Unicode,
                "UTF-32" => Encoding.UTF32,
                "ASCII" => Encoding.ASCII,
                "ISO-8859-1" => Encoding.GetEncoding("iso-8859-1"),
                "WINDOWS-1252" => Encoding.GetEncoding("windows-1252"),
                _ => throw new FunctionException($"Unsupported encoding: '{encodingName}'")
            };
        }

        // A missing key gives UTF-8 without a byte-order mark, the same default the callers use.
        return Utf8NoBomEncoding;
    }

    /// <summary>
    /// Argument positions are fixed: path at 0, content at 1, options record at 2. The List indexer
    /// throws if fewer arguments are passed.
    /// </summary>
    static (string FilePath, Record Options, bool Overwrite, Value
        Content) ResolveWriteArguments(
            IReadOnlyCollection<Value> args,
            IFunctionCallContext context)
    {
        var arguments = args.ToList();
        var filepath = arguments[0].ToText().Otherwise("");
        var content = arguments[1];


        arguments[2].ToRecord().TryGetValue(out var optionalParameters);

        var overWritePolicy = ResolveBoolOptions(optionalParameters, OverwriteOptionKey);

        // With overwrite off, an existing file aborts the write through an IO exception before any
        // content is examined. With it on, the existence check is skipped.
        if (!overWritePolicy && context.Options.RequireFileSystem().FileExists(filepath))
        {
            FileSystemModuleHelper.ThrowIoException(
                $"File '{filepath}' already exists and overwrite is not allowed.");
        }

        return (filepath, optionalParameters, overWritePolicy, content);
    }
    static ZipReplaceModes ResolveReplaceMode(Record optionalParameter, string key)
    {
        // The coerced text is parsed case-insensitively into ZipReplaceModes. A missing or
        // unparseable value yields Always.
        return optionalParameter.TryGetMember(key, out var deleteSubdirectoryValue)
               && Enum.TryParse<ZipReplaceModes>(Coerce.ToText(deleteSubdirectoryValue).ToString(), true,
                   out var resultValue)
            ? resultValue
            : ZipReplaceModes.Always;
    }
    static ZipCompressionLevel ResolveCompressionLevel(Record optionalParameter, string key)
    {
        // As with the replace mode, a missing or unparseable value gives Optimal. Enum.TryParse
        // also accepts a numeric string as the underlying value.
        return optionalParameter.TryGetMember(key, out var compressionLevelValue)
               && Enum.TryParse<ZipCompressionLevel>(Coerce.ToText(compressionLevelValue).ToString(), true,
                   out var resultValue)
            ? resultValue
            : ZipCompressionLevel.Optimal;
    }
    static string ResolveCssString(Record optionalParameters)
    {
        // Non-text CSS is ignored rather than rejected, giving an empty stylesheet.
        return optionalParameters.TryGetMember("css", out var cssValue)
               && cssValue.ToText().TryGetValue(out var cssString)
            ? cssString
            : string.Empty;
    }
    static PdfMetadata ResolveLayout(Record optionalParameters)
    {
        // Starting from Record.Empty makes the page-size and orientation lookups fall back to
        // their defaults when no "layout" is given.
        Record layoutParameters = Record.Empty;

        string manualHeight = string.Empty,
            manualWidth = string.Empty;

        if (optionalParameters.TryGetMember("layout", out var layoutValue))
        {
            layoutValue.ToRecord().TryGetValue(out layoutParameters);
        }

        var pageSize = ResolvePageSize(layoutParameters);

        PageOrientation? pageOrientation = ResolvePageOrientation(layoutParameters);

        // A manual size reads explicit width and height. Orientation is cleared to null because
        // the explicit dimensions already fix the page shape.
        if (pageSize == PageSize.Manual)
        {
            manualWidth = ResolveManualPageSize(layoutParameters, "pageWidth");
            manualHeight = ResolveManualPageSize(layoutParameters, "pageHeight");
            pageOrientation = null;
        }

        // ManualPageLayout always mirrors pageSize == PageSize.Manual, and the manual sizes stay
        // empty strings for any other page size.
        return new PdfMetadata
        {
            ManualPageLayout = pageSize == PageSize.Manual,
            PageOrientation = pageOrientation,
            PageSize = pageSize,
            ManualXSize = manualWidth,
            ManualYSize = manualHeight
        };
    }
    static PdfMetadata ResolveMargin(Record optionalParameters,
        ref PdfMetadata pdfMetadata)
    {
        // Without a "margin" record every side lookup misses, so all four margins become the 72
        // default.
        Record marginParameters = Record.Empty;

        if (optionalParameters.TryGetMember("margin", out var marginValue))
        {
            marginValue.ToRecord().TryGetValue(out marginParameters);
        }

        pdfMetadata.MarginTop = ResolvePageMargin(marginParameters, "marginTop");
        pdfMetadata.MarginBottom = ResolvePageMargin(marginParameters, "marginBottom");
        pdfMetadata.MarginLeft = ResolvePageMargin(marginParameters, "marginLeft");
        pdfMetadata.MarginRight = ResolvePageMargin(marginParameters, "marginRight");

        return pdfMetadata;
    }
    /// <summary>
    /// A missing or empty "pageSize" gives A4. A non-empty name that is not a PageSize member
    /// throws an IO exception.
    /// </summary>
    static PageSize ResolvePageSize(Record layoutParameter)
    {
        var pageSizeString = layoutParameter.TryGetMember("pageSize", out var pageSize)
            ? pageSize.ToText().Otherwise("")
            : "";

        if (string.IsNullOrEmpty(pageSizeString))
        {
            return PageSize.A4;
        }

        if (!Enum.TryParse(pageSizeString, true, out PageSize resultValue))
        {
            // This throws an IO exception, so an invalid page size never reaches the return.
            FileSystemModuleHelper.ThrowIoException($"{pageSizeString} is not a valid page size");
        }

        return resultValue;
    }
    /// <summary>
    /// The handling matches ResolvePageSize: blank gives Portrait, and a name that is not a
    /// PageOrientation member throws. Matching is case-insensitive.
    /// </summary>
    static PageOrientation ResolvePageOrientation(Record layoutParameter)
    {
        var orientationString = layoutParameter.TryGetMember("pageOrientation", out var pageOrientation)
            ? pageOrientation.ToText().Otherwise("")
            : "";

        if (string.IsNullOrEmpty(orientationString))
        {
            return PageOrientation.Portrait;
        }

        if (!Enum.TryParse(orientationString, true, out PageOrientation resultValue))
        {
            FileSystemModuleHelper.ThrowIoException(
                $"{orientationString} is not a valid page orientation");
        }

        return resultValue;
    }
    static string ResolveManualPageSize(Record layoutParameter, string key)
    {
        // Only a real number is accepted, with no coercion, so text such as "210" falls back to
        // "0". Invariant culture keeps the decimal point: 210.5 becomes "210.5" in every locale.
        return layoutParameter.TryGetMember(key, out var keyValue) &&
               keyValue.IsNumber(out var decimalValue)
            ? decimalValue.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : 0.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    static string ResolvePageMargin(
        Record marginParameter, string key)
    {
        // Unlike manual sizes, margins are coerced. For example, {marginTop: 36} gives "36" for
        // the top and "72" for each other side.
        var doubleValue = marginParameter.TryGetMember(key, out var keyValue)
            ? Coerce.ToNumber(keyValue).Otherwise(DefaultMargin)
            : DefaultMargin;

        return doubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    static void ValidatePdfPageRanges(
        ref PdfMergeContext firstPdf,
        ref PdfMergeContext secondPdf)
    {
        // Negative values are clamped to zero before any check. For example, startPage -3 becomes
        // 0 while endPage 5 is kept.
        firstPdf.StartPage = firstPdf.StartPage < 0.0M ? 0.0M : firstPdf.StartPage;
        firstPdf.EndPage = firstPdf.EndPage < 0.0M ? 0.0M : firstPdf.EndPage;

        secondPdf.StartPage = secondPdf.StartPage < 0.0M ? 0.0M : secondPdf.StartPage;
        secondPdf.EndPage = secondPdf.EndPage < 0.0M ? 0.0M : secondPdf.EndPage;

        // If either document uses all its pages, the merge has pages, so range validation is
        // skipped.
        if (firstPdf.UseAllPages || secondPdf.UseAllPages)
        {
            return;
        }

        // Only when both ranges fail IsValidPageRange is the merge refused. One valid range is
        // enough to proceed.
        if (!firstPdf.IsValidPageRange && !secondPdf.IsValidPageRange)
        {
            throw new FunctionException("Cannot save a PDF document with no pages");
        }
    }
}
