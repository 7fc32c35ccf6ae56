/*
 * Tests check_update against a local Python server started with python3 for each test, which
 * requests reach because the constructor points WebRequest's process-wide default proxy at it.
 * xUnit builds a new instance per test, so each test gets its own server on a fresh port. Dispose
 * kills that server and puts back the proxy saved at construction. The tests cover plain server
 * answers, the upgrade prompt, removal of the license file for a revoked key, and the message for
 * an unreachable server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace batchrenamer
{
    // Each test asks the update-server stand-in (stubs/update_server.py), reached as the proxy, with 2.1 the newest
    // version and REVOKED a revoked key.
    public class UpdaterTests : IDisposable
    {
        readonly Process server;
        readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

        public UpdaterTests()
        {
            int port = FreePort();
            server = Process.Start(new ProcessStartInfo("python3", "update_server.py " + port + " 2.1 REVOKED")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false
            });
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            // Waits until the server accepts a TCP connection, retrying every 100 ms; once tries
            // reaches 100 the filter no longer matches, so the SocketException escapes and the
            // test fails after roughly ten seconds.
            for (int tries = 0; ; tries++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) when (tries < 100) { System.Threading.Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free port, which is read back and
        /// then released for the server to use.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData("2.1", "KEY-1", "no update available")]
        [InlineData("1.0", "", "error : no registration key given")]
        public void ServerAnswerIsReturned(string version, string key, string expected)
        {
            Assert.Equal(expected, new updater().check_update(version, key));
        }

        [Fact]
        public void NewerVersionAsksToUpgrade()
        {
            string result = "not run";
            Assert.Equal("Upgrade available", EncoderTests.Answer(DialogResult.No, () => result = new updater().check_update("1.0", "KEY-1")));
            // A null result shows that check_update gives back nothing once the upgrade box is
            // answered No.
            Assert.Null(result);
        }

        [Fact]
        public void RevokedKeyErasesLicenseFile()
        {
            string license = Path.Combine(Application.StartupPath, "license.dat");
            File.WriteAllText(license, "licensed");
            new updater().check_update("1.0", "REVOKED");
            Assert.False(File.Exists(license));
        }

        [Fact]
        public void UnreachableServerIsReported()
        {
            // The proxy now points at a freshly freed port where nothing listens, so the
            // connection is refused.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
            Assert.StartsWith("could not connect to update server : ", new updater().check_update("1.0", "KEY-1"));
        }
    }
}
