/*
 * Runs a one-connection SMTP server on the loopback interface for tests. The constructor starts
 * listening on a port the operating system picks and begins ServeAsync on the thread pool. Callers
 * read Port, and after a send they inspect Sender, Recipients and Data. Data is the completion
 * point: it gets the message text when a DATA block ends, the exception if serving fails, or
 * cancellation on Dispose if neither has happened first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Connector.Tests
{
    /// <summary>
    /// A minimal SMTP server on 127.0.0.1 (a free port) that accepts every message and keeps
    /// its envelope and raw DATA.
    /// </summary>
    internal sealed class SmtpPeer : IDisposable
    {
        /// <summary>
        /// Port 0 makes the operating system pick a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Task loop;

        public SmtpPeer()
        {
            listener.Start();
            loop = Task.Run(ServeAsync);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public List<string> Recipients { get; } = new List<string>();

        public string Sender { get; private set; }

        public TaskCompletionSource<string> Data { get; } = new TaskCompletionSource<string>();

        private async Task ServeAsync()
        {
            try
            {
                // Only one client is accepted; once it quits or disconnects, the loop ends and no
                // further client is served.
                using (var client = await listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("220 localhost ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Commands are matched without regard to case on an upper-cased copy,
                        // while arguments are cut from the original line. MAIL FROM: is 10
                        // characters and RCPT TO: is 8, which leaves the <address> with its angle
                        // brackets.
                        var command = line.ToUpperInvariant();
                        if (command.StartsWith("EHLO") || command.StartsWith("HELO"))
                            writer.WriteLine("250 localhost");
                        else if (command.StartsWith("MAIL FROM:"))
                        {
                            Sender = line.Substring(10).Trim();
                            writer.WriteLine("250 OK");
                        }
                        else if (command.StartsWith("RCPT TO:"))
                        {
                            Recipients.Add(line.Substring(8).Trim());
                            writer.WriteLine("250 OK");
                        }
                        else if (command == "DATA")
                        {
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            // Lines are collected, with CRLF restored, until the lone dot, which
                            // is not included; a closed stream also ends the block.
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line).Append("\r\n");
                            writer.WriteLine("250 OK queued");
                            Data.TrySetResult(data.ToString());
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 Bye");
                            break;
                        }
                        else
                            writer.WriteLine("250 OK");
                    }
                }
            }
            catch (Exception e)
            {
                Data.TrySetException(e);
            }
        }

        public void Dispose()
        {
            listener.Stop();
            Data.TrySetCanceled();
        }
    }
}
