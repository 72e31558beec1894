/*
 * Appends timestamped lines to Designer.log in the current working directory, but only if that
 * file already exists. Creating the file therefore turns logging on. The message is formatted with
 * string.Format, and the lock serializes writers within the process.
 */
using System;
using System.IO;

namespace ElbeRix.Flow.Designer
{
    public static class Logger
    {
        private static readonly object LockObject = new object();

        public static void Log(string message, params object[] parameters)
        {
            lock (LockObject)
            {
                var designerLog = new FileInfo("Designer.log");
                if (!designerLog.Exists)
                    return;

                var streamWriter = new StreamWriter(designerLog.FullName, true);
                streamWriter.WriteLine("[{0:yyyy-MM-dd HH:mm:ss.fff}] {1}", DateTime.Now,
                    string.Format(message, parameters));
                streamWriter.Close();
            }
        }
    }
}
