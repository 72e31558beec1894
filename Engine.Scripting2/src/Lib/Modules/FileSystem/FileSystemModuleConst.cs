/*
 * Holds the FileSystem module's name as a compile-time constant string.
 */
namespace Engine.Scripting2.Lib.Modules.FileSystem;

public static class FileSystemModuleConst
{
    public const string FileSystemModuleName = "FileSystem";
}
