/*
 * Builds a script-language module called FileSystem from source text rather than from C# methods.
 * The source declares record and option types for files, zip archives and PDF output. It binds
 * each host operation with provide<signature>('name') into a private let. It then exposes a public
 * function that forwards its arguments unchanged to the matching binding, so all real file work
 * happens in whatever host function is registered under that name. The C# class only supplies the
 * module name and this source text to InLanguageModule.
 */
using System.Collections.Immutable;
using System.IO.Compression;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using Cysharp.Text;
using Engine.Scripting2.Typing;
using PuppeteerSharp;
using PuppeteerSharp.Media;
using static System.Collections.Specialized.BitVector32;

namespace Engine.Scripting2.Lib.Modules.FileSystem;

/// <summary>
/// The primary constructor does nothing but hand the ModuleContext to InLanguageModule. This class
/// holds no state and has no logic of its own; Name and Source are its only members.
/// </summary>
public class FileSystemModule(ModuleContext context) : InLanguageModule(context)
{
    /// <summary>
    /// The module name that InLanguageModule reads for this source. Changing it changes the
    /// identifier this module is given by the base class, even though none of the source text below
    /// changes.
    /// </summary>
    protected override string Name => "FileSystem";

    /// <summary>
    /// Every options parameter defaults to {}, so the field defaults declared in the option types
    /// fill in what the caller leaves out. For example, getFiles('logs') forwards a SearchOptions
    /// with pattern '*' and recursive false. readText('a.txt') forwards encoding 'UTF-8'.
    /// addFolderToZip(src, dst) forwards replaceMode 'Always' and compressionLevel 'Optimal'. Each
    /// provide signature must match the wrapper's argument list exactly, because the wrapper passes
    /// its parameters through in the same order. The host must also register a function under every
    /// quoted name.
    /// </summary>
    protected override string Source =>
    @"
            type BinaryRecord = {
                filename: text,
                data: binary
            }

            type PageSize =
                'A0' | 'A1' | 'A2' | 'A3' | 'A4' | 'A5' |
                'RA0' | 'RA1' | 'RA2' | 'RA3' | 'RA4' | 'RA5' |
                'B0' | 'B1' | 'B2' | 'B3' | 'B4' | 'B5' |
                'Quarto' | 'Foolscap' | 'Executive' | 'GovemmentLetter' | 'Letter' |
                'Legal' | 'Ledger' | 'Tabloid' | 'Post' | 'Crown' |
                'LargePost' | 'Demy' | 'Medium' | 'Royal' | 'Elephant' |
                'DoubleDemy' | 'QuadDemy' | 'STMT' | 'Folio' | 'Statement' | 'Size 10x14';

            type PageOrientation = 'portrait' | 'landscape';

            type PageMargin = {
	            optional marginTop: number,
                optional marginBottom: number,
                optional marginLeft: number,
                optional marginRight: number 
            }

            type ManualPageLayout = {
                pageSize: text = 'Manual',
	            pageHeight: number,
	            pageWidth: number
            }

            type SelectedPageLayout = {
                optional pageSize: PageSize,
                optional pageOrientation: PageOrientation
            }

            type LayoutType = ManualPageLayout | SelectedPageLayout;

            type PdfOptions = {
                optional css: text = '',
                optional layout: LayoutType,
                optional margin: PageMargin
            }

            type SearchOptions = {
                optional pattern: text = '*',
                optional recursive: boolean = false
            }
            
            type SearchPatternOptions = {
                optional pattern: text = '*'
            }

            type OverwriteOptions = {
                optional overwriteIfExist: boolean = false
            }

            type DeleteSubdirectoriesOptions = {
                optional deleteSubdirectories: boolean = false
            }
            
            type EncodingTypes = 'UTF-8' | 'UTF-16' | 'UTF-32' | 'ASCII' | 'ISO-8859-1' | 'WINDOWS-1252';

            type EncodingOptions = {
                optional encoding: EncodingTypes = 'UTF-8'
            }

            type WriteFileOptions = {
                optional encoding: EncodingTypes = 'UTF-8',
                optional overwriteIfExist: boolean = false
            }

            type ReplaceModes = 'Always' | 'Never' | 'Newer' | 'ReportError';

            type CompressionLevels = 'NoCompression' | 'Fastest' | 'Optimal' | 'SmallestSize';

            type AddFolderToZipOptions = {
                optional replaceMode: ReplaceModes = 'Always',
                optional compressionLevel: CompressionLevels = 'Optimal'
            } 

            type PdfMergeRecord = {
                data: binary,
                optional startPage: number,
                optional endPage: number
            }

            private let _directoryExists        = provide<text -> boolean>('directoryExists');
            private let _createDirectory        = provide<text -> text>('createDirectory');
            private let _deleteDirectory        = provide<(path: text, options: DeleteSubdirectoriesOptions) -> boolean>('deleteDirectory');
            private let _writeText              = provide<(path: text, content: text | text*, options: WriteFileOptions) -> null>('writeText');
            private let _writeBinary            = provide<(path: text, content: binary, options: OverwriteOptions) -> null>('writeBinary');
            private let _readText               = provide<(path: text, options: EncodingOptions) -> text>('readText');
            private let _readLines              = provide<(path: text, options: EncodingOptions) -> text*>('readLines');
            private let _readBinary             = provide<text -> BinaryRecord>('readBinary');
            private let _getFiles               = provide<(path: text, options: SearchOptions) -> text*>('getFiles');
            private let _getFileNames           = provide<(path: text, options: SearchPatternOptions) -> text*>('getFileNames');
            private let _getDirectories         = provide<(path: text, options: SearchOptions) -> text*>('getDirectories');
            private let _getSubDirectoryNames   = provide<(path: text, options: SearchPatternOptions) -> text*>('getSubDirectoryNames');
            private let _moveFile               = provide<(source: text, destination: text, options: OverwriteOptions) -> boolean>('moveFile');
            private let _copyFile               = provide<(source: text, destination: text, options: OverwriteOptions) -> boolean>('copyFile');
            private let _deleteFile             = provide<text -> boolean>('deleteFile');
            private let _fileExists             = provide<text -> boolean>('fileExists');
            private let _addFolderToZip         = provide<(source: text, destination: text, options: AddFolderToZipOptions) -> text>('addFolderToZip');
            private let _extractFromZip         = provide<(source: text, destination: text, options: OverwriteOptions) -> boolean>('extractFromZip');
            private let _combinePath            = provide<text* -> text>('combinePath');
            private let _appendText             = provide<(path: text, content: text | text*, options: EncodingOptions) -> null>('appendText');
            private let _convertHtmlToPdf       = provide<(fileName: text, html: text, options: PdfOptions) -> BinaryRecord>('convertHtmlToPdf');
            private let _mergePdfs              = provide<(fileNames: text, firstPdf:PdfMergeRecord, secondPdf:PdfMergeRecord) -> BinaryRecord>('mergePdfs');

            function directoryExists(path: text): boolean {
                return _directoryExists(path);
            }

            function createDirectory(path: text): text {
                return _createDirectory(path);
            }

            function deleteDirectory(path: text, options: DeleteSubdirectoriesOptions = {}): boolean {
                return _deleteDirectory(path, options);
            }
         
            function getDirectories(path: text, options: SearchOptions = {}): text* {
                return _getDirectories(path, options);
            }

            function getSubDirectoryNames(path: text, options: SearchPatternOptions = {}): text* {
                return _getSubDirectoryNames(path, options);
            }

            function writeText(path: text, content: text | text*, options: WriteFileOptions = {}): null {
                return _writeText(path, content, options);
            }

            function writeBinary(path: text, content: binary, options: OverwriteOptions = {}): null {
                return _writeBinary(path, content, options);
            }

            function readText(path: text, options: EncodingOptions = {}): text {
                return _readText(path, options);
            }

            function readLines(path: text, options: EncodingOptions = {}): text* {
                return _readLines(path, options);
            }

            function readBinary(path: text): BinaryRecord {
                return _readBinary(path);
            }

            function getFiles(path: text, options: SearchOptions = {}): text* {
                return _getFiles(path, options);
            }

            function getFileNames(path: text, options: SearchPatternOptions = {}): text* {
                return _getFileNames(path, options);
            }
           
            function moveFile(source: text, destination: text, options: OverwriteOptions = {}): boolean {
                return _moveFile(source, destination, options);
            }

            function copyFile(source: text, destination: text, options: OverwriteOptions = {}): boolean {
                return _copyFile(source, destination, options);
            }

            function deleteFile(path: text): boolean {
                return _deleteFile(path);
            }

            function fileExists(path: text): boolean {
                return _fileExists(path);
            }

            function addFolderToZip(source: text, destination: text, options: AddFolderToZipOptions = {}): text {
                return _addFolderToZip(source, destination, options);
            }

            function extractFromZip(source: text, destination: text, options: OverwriteOptions = {}): boolean {
                return _extractFromZip(source, destination, options);
            }

            function combinePath(path: text*): text {
                return _combinePath(path);
            }

            function appendText(path: text, content: text | text*, options: EncodingOptions = {}): null {
                return _appendText(path, content, options);
            }

            function convertHtmlToPdf(fileName: text, html: text, options: PdfOptions = {}): BinaryRecord {
                return _convertHtmlToPdf(fileName, html, options);
            }

            function mergePdfs(fileNames: text, firstPdf:PdfMergeRecord, secondPdf:PdfMergeRecord): BinaryRecord {
                return _mergePdfs(fileNames, firstPdf, secondPdf);
            }
        ";
}
