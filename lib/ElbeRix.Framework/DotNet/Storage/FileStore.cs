using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ElbeRix.Framework.DotNet.Storage
{
    /// <summary>
    /// Texts kept as UTF-8 files below a root folder. A place is a list of folder names and an
    /// entry name; names are escaped so any text can be used as a file name.
    /// </summary>
    public class FileStore
    {
        private const string EntryExtension = ".entry";

        public FileStore(string rootDirectoryPath)
        {
            RootDirectoryPath = rootDirectoryPath;
        }

        public string RootDirectoryPath { get; }

        /// <summary>
        /// The names of the entries in the folder; none when the folder does not exist yet.
        /// </summary>
        public IEnumerable<string> GetEntryNames(IReadOnlyList<string> folders)
        {
            var directory = GetDirectoryPath(folders);
            if (!Directory.Exists(directory))
                return Enumerable.Empty<string>();
            return Directory.GetFiles(directory, "*" + EntryExtension)
                .Select(path => Unescape(Path.GetFileNameWithoutExtension(path)))
                .ToList();
        }

        /// <summary>
        /// The entry's text, or null when there is no such entry.
        /// </summary>
        public string ReadOrNull(IReadOnlyList<string> folders, string name)
        {
            var path = GetEntryPath(folders, name);
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
        }

        /// <summary>
        /// Writes the entry, creating its folders and replacing any text it had.
        /// </summary>
        public void Write(IReadOnlyList<string> folders, string name, string text)
        {
            Directory.CreateDirectory(GetDirectoryPath(folders));
            File.WriteAllText(GetEntryPath(folders, name), text, new UTF8Encoding(false));
        }

        public void Delete(IReadOnlyList<string> folders, string name)
        {
            var path = GetEntryPath(folders, name);
            if (File.Exists(path))
                File.Delete(path);
        }

        private string GetDirectoryPath(IReadOnlyList<string> folders)
        {
            return folders.Aggregate(RootDirectoryPath, (path, folder) => Path.Combine(path, Escape(folder)));
        }

        private string GetEntryPath(IReadOnlyList<string> folders, string name)
        {
            return Path.Combine(GetDirectoryPath(folders), Escape(name) + EntryExtension);
        }

        /// <summary>
        /// '%' and the characters a file name may not hold become %XX, so Unescape gives the name back.
        /// </summary>
        private static string Escape(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var builder = new StringBuilder();
            foreach (var c in name)
            {
                if (c == '%' || c == '.' && builder.Length == 0 || invalid.Contains(c))
                    builder.Append('%').Append(((int)c).ToString("X2"));
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        private static string Unescape(string fileName)
        {
            return System.Uri.UnescapeDataString(fileName);
        }
    }
}
