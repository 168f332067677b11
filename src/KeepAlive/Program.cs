using System;
using System.IO;
using System.Threading;

namespace KeepAlive
{
    static class Program
    {
        /// <summary>
        /// The watchdog: the server side of the heartbeat, which starts PelneTra.exe from the
        /// application folder again when its heartbeat stalls.
        /// </summary>
        static void Main()
        {
            // The folder DataBase.getApplicationDirectory() names: 32-bit programs on 64-bit
            // Windows sit under ProgramFiles(x86).
            string programFiles = Environment.GetEnvironmentVariable(
                (IntPtr.Size == 8 || !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
                ? "ProgramFiles(x86)" : "ProgramFiles");

            // The same test time as MainForm's client side. Path.Combine gives the Windows path
            // on Windows and one Mono can start the program from elsewhere.
            PipeHandle keepAlive = new PipeHandle(Path.Combine(programFiles, "PelneTra", "PelneTra.exe"), 15000);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
