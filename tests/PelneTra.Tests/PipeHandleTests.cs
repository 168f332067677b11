using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace PelneTra.Tests
{
    public class PipeHandleTests
    {
        [Fact]
        public void ServerAndClientCountTheHeartbeat()
        {
            // A pipe of this test's own: named pipes are sockets in the temporary folder.
            string folder = Path.Combine(Path.GetTempPath(), "PelneTraPipe" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            string tmp = Environment.GetEnvironmentVariable("TMPDIR");
            // TMPDIR is put back in the finally block, so later tests use the usual folder even if
            // this one fails.
            Environment.SetEnvironmentVariable("TMPDIR", folder);
            try
            {
                // Test times far beyond the test, so neither side starts a program.
                KeepAlive.PipeHandle server = new KeepAlive.PipeHandle("C:\\Apps\\Watched.exe", 600000);
                KeepAlive.PipeHandle client = new KeepAlive.PipeHandle("C:\\Apps\\KeepAlive.exe", 600000, 100);
                // Background threads cannot keep the test process alive if the handles never stop.
                foreach (Thread thread in new[] { server.m_ServerKeepAliveThread, server.m_HandleServerThread, client.m_ClientKeepAliveThread, client.m_HandleClientThread })
                {
                    thread.IsBackground = true;
                }

                Stopwatch watch = Stopwatch.StartNew();
                // Waits for at least five heartbeats each way, for no more than 10 s.
                while (UiHelper.Field<int>(client, "m_ClientRcvCounter") < 5 && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(50);
                }
                Assert.True(UiHelper.Field<int>(client, "m_ClientRcvCounter") >= 5);
                Assert.True(UiHelper.Field<int>(server, "m_ServerRcvCounter") >= 5);
                Assert.True(server.isConnected());
                server.m_Active = false;
                client.m_Active = false;
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", tmp);
            }
        }
    }
}
