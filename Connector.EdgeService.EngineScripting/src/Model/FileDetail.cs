/*
 * Holds one listing entry returned by ListDirectories: a name, size, directory flag and three
 * timestamps, all freely settable with no checks.
 */
using System;

namespace Connector.EdgeService.EngineScripting.Sftp.Model
{
    public class FileDetail
    {
        public string Name { get; set; }
        public long Size { get; set; }
        public bool IsDirectory { get; set; }
        public DateTime LastAccessTime { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
