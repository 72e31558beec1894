/*
 * Couples an attachment file name with the binary trinket that holds its content, so the content
 * stream is read only when EmailExecutor builds the mail attachment.
 */
using System.IO;
using ElbeRix.Flow.Engine.Runtime.Data;
namespace ElbeRix.Flow.Connector
{
    internal class EmailAttachmentProvider
    {
        private readonly string fileName;
        private readonly BinaryStreamTrinket trinket;

        public EmailAttachmentProvider(string fileName, BinaryStreamTrinket trinket)
        {
            this.fileName = fileName;
            this.trinket  = trinket;
        }

        public Stream Read()
        {
            return trinket.Read();
        }

        public string FileName
        {
            get { return fileName; }
        }
    }
}
