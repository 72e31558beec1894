/*
 * Turns connector service messages into byte payloads and back. SerializePayload writes the data
 * contract XML, gzips it when asked, encrypts it when a key is given, and lays out a flag byte,
 * then the IV, then the body. DeserializePayloadFromStream undoes these steps in reverse order, so
 * both sides must use the same key text and encoding.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Elberix.Connector.Shared
{
    /// <summary>
    /// A message to or from a connector service. On the wire it is its data contract XML, gzipped when
    /// asked, and AES-encrypted under a key derived from the shared key when one is given (the
    /// 16-byte IV leads the payload).
    /// </summary>
    [DataContract]
    public abstract class ConnectorServiceMessage
    {
        [DataMember]
        public Guid CorrelationId { get; set; }

        public static byte[] SerializePayload<T>(T message, bool compress, string key, Encoding encoding) where T : ConnectorServiceMessage
        {
            byte[] xml;
            using (var buffer = new MemoryStream())
            {
                using (var writer = System.Xml.XmlWriter.Create(buffer, new System.Xml.XmlWriterSettings { Encoding = encoding ?? Encoding.UTF8 }))
                {
                    // Serializing under the runtime type names the root element after the concrete
                    // subtype, so the reader's T must be that same type.
                    new DataContractSerializer(message.GetType()).WriteObject(writer, message);
                }
                // ToArray is taken after the writer is disposed, so by then the XML has been
                // flushed into the buffer.
                xml = buffer.ToArray();
            }

            var payload = new MemoryStream();
            // The flag byte is never encrypted, so the reader knows whether to gunzip before it
            // decrypts anything.
            payload.WriteByte(compress ? (byte)1 : (byte)0);
            var body = compress ? Gzip(xml) : xml;
            if (!string.IsNullOrEmpty(key))
            {
                using (var aes = CreateAes(key))
                {
                    // A fresh IV for each message is written in clear right after the flag. For
                    // example, a 100-byte body without compression becomes 1 + 16 + 112 bytes,
                    // because the default PKCS7 padding rounds up to 16.
                    aes.GenerateIV();
                    payload.Write(aes.IV, 0, aes.IV.Length);
                    body = aes.CreateEncryptor().TransformFinalBlock(body, 0, body.Length);
                }
            }
            payload.Write(body, 0, body.Length);
            return payload.ToArray();
        }

        public static T DeserializePayloadFromStream<T>(Stream stream, string key, Encoding encoding) where T : ConnectorServiceMessage
        {
            byte[] payload;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                payload = buffer.ToArray();
            }
            // An empty stream is rejected here because payload[0] is read next.
            if (payload.Length == 0)
            {
                throw new InvalidDataException("The connector service sent an empty message.");
            }

            var compressed = payload[0] == 1;
            byte[] body;
            if (!string.IsNullOrEmpty(key))
            {
                using (var aes = CreateAes(key))
                {
                    var iv = new byte[16];
                    Array.Copy(payload, 1, iv, 0, iv.Length);
                    aes.IV = iv;
                    // Decryption skips the flag and the IV. An IV is expected whenever a key is
                    // given here, so both sides must agree on whether a key is used.
                    body = aes.CreateDecryptor().TransformFinalBlock(payload, 1 + iv.Length, payload.Length - 1 - iv.Length);
                }
            }
            else
            {
                body = new byte[payload.Length - 1];
                Array.Copy(payload, 1, body, 0, body.Length);
            }
            if (compressed)
            {
                body = Gunzip(body);
            }

            using (var reader = System.Xml.XmlReader.Create(new StreamReader(new MemoryStream(body), encoding ?? Encoding.UTF8)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                // SHA-256 of the UTF-8 key text gives the 32 bytes an AES-256 key needs, whatever
                // the length of the text.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }

        private static byte[] Gzip(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The GZipStream is disposed before ToArray so that its final block and footer are
                // written; MemoryStream.ToArray still works after the stream is closed.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        private static byte[] Gunzip(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
