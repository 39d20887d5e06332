/*
 * Test helper that starts a Node.js script from stubs/controller as a child process. The script
 * listens on a loopback port picked by FreePort and serves registers from a temporary file. The
 * constructor waits until the script reports that it is listening. WriteRegisters can rewrite the
 * file while the process runs, and Dispose kills the process and deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace GasDispenserStationTelemetric.Tests
{
    /// <summary>
    /// Runs stubs/controller on a free port of 127.0.0.1, answering from a register file.
    /// </summary>
    sealed class ControllerStandIn : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file empty, and the constructor fills it before the process
        /// starts.
        /// </summary>
        public readonly string RegisterFile = Path.GetTempFileName();
        public readonly int Port = FreePort();
        private readonly Process process;

        public ControllerStandIn(int[] registers)
        {
            WriteRegisters(registers);
            // The script path is taken four directories up from the test output directory.
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/controller/controller.js"));
            process = Process.Start(new ProcessStartInfo("node", "\"" + script + "\" \"" + RegisterFile + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the script prints its first line; anything that does not start with
            // "listening" stops the test.
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening"))
            {
                throw new InvalidOperationException("the controller stand-in did not start");
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped again so the
            // script can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void WriteRegisters(int[] registers)
        {
            // The file holds a JSON-style array; for example, registers 1, 2, 3 are written as
            // [1,2,3].
            File.WriteAllText(RegisterFile, "[" + string.Join(",", registers) + "]");
        }

        public void Dispose()
        {
            // The process is waited for before the file is deleted.
            process.Kill();
            process.WaitForExit();
            File.Delete(RegisterFile);
        }
    }
}
