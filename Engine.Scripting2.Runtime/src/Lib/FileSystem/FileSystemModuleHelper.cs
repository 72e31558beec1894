/*
 * Wraps System.IO calls for the file system module: one throws an IOException with a given message
 * and one returns a path's file-name part.
 */
using Engine.Scripting2.Typing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Util;
using System.IO;
using Http = System.Net.Http;

namespace Engine.Scripting2.Runtime.Lib.FileSystem;

public static class FileSystemModuleHelper
{
    public static void ThrowIoException(string message)
    {
        throw new IOException(message);
    }

    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }
}
