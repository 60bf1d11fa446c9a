/*
 * Starts a python3 server module as a child process on a free loopback port with its own temp
 * folder, so tests get a live SMTP or FTP endpoint, and kills it on Dispose. Each subclass passes
 * arguments where {0} becomes the port and {1} the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// A server from Debian's packages, run by Debian's own python3 on a free loopback port and
    /// stopped when the tests that use it are done.
    /// </summary>
    public abstract class LocalServer : IDisposable
    {
        public readonly int Port;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ralriza-server-" + Guid.NewGuid().ToString("N"));
        private readonly Process _process;

        protected LocalServer(string arguments)
        {
            Directory.CreateDirectory(Folder);
            // Binding port 0 lets the system pick a free port. The listener is stopped at once so
            // the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3", string.Format(arguments, Port, Folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            _process = Process.Start(start);
            // The empty handlers plus asynchronous reads drain the redirected output, so the child
            // never blocks on a full pipe.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // Tries to connect up to 100 times, 100 ms apart, about ten seconds in all, and
            // returns on the first connection that succeeds.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The server did not start: " + arguments);
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            // Waiting after Kill means Dispose returns only once the child has exited.
            _process.WaitForExit();
        }
    }

    public class SmtpServer : LocalServer
    {
        /// <summary>
        /// The Mailbox handler of aiosmtpd stores received mail in a mail subfolder of Folder.
        /// </summary>
        public SmtpServer() : base("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}/mail") { }
    }

    public class FtpServer : LocalServer
    {
        public FtpServer() : base("-m pyftpdlib -i 127.0.0.1 -p {0} -d {1} -u reader -P secret") { }
    }
}
