/*
 * Starts the Server.dll stub as a separate dotnet process for one test, with its own loopback port
 * and its own data folder, and removes both on Dispose. The constructor copies the stub data tree
 * into a fresh temporary folder and lets the caller's change action edit that copy. It then picks
 * a port and launches the server with the port, the data folder and the CA file path as arguments.
 * Callers read Port, DataDir and CaFile after construction.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ROMHelper.Tests
{
    /// <summary>A second server replacement on a free port, serving a copy of the data that a test may change.</summary>
    public sealed class TestServer : IDisposable
    {
        readonly Process mProcess;
        readonly string mDir;
        public readonly int Port;
        public readonly string CaFile, DataDir;

        public TestServer(Action<string> change)
        {
            // A fresh GUID-named folder keeps servers from sharing files.
            mDir = Path.Combine(Path.GetTempPath(), "romhelper-server-" + Guid.NewGuid().ToString("N"));
            DataDir = Path.Combine(mDir, "data");
            CaFile = Path.Combine(mDir, "ca.pem");
            // Five levels up from the test output folder is the folder that holds stubs. Because
            // change runs before launch, the server starts on the edited data.
            Copy(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Server", "data"), DataDir);
            change(DataDir);

            // Binding to port 0 lets the OS choose a free port. The listener is stopped right away
            // so the server process can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--port", Port.ToString(), "--data", DataDir, "--ca", CaFile })
            {
                start.ArgumentList.Add(arg);
            }
            mProcess = Process.Start(start);
            // ReadLine blocks, so the constructor waits for the server's first output line before
            // any test can use Port.
            mProcess.StandardOutput.ReadLine();
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        public void Dispose()
        {
            // The process is killed before its folder is deleted.
            mProcess.Kill();
            mProcess.Dispose();
            Directory.Delete(mDir, true);
        }
    }
}
