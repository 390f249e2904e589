/*
 * Runs the app's console host as a child dotnet process with its own temporary data folder and
 * talks to it line by line. Output lines arrive on an event and queue in a blocking collection.
 * Read drains the queue up to the "phone>" prompt, so each Do returns only what its command
 * printed. The constructor seeds the folder and reads up to the first prompt; Dispose kills the
 * process and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ROMHelper.Tests
{
    /// <summary>
    /// The phone console as a child process with a data folder of its own: a fresh app process
    /// for each test.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly Process mProcess;
        /// <summary>
        /// The output event fills this queue and Read empties it. It is marked complete when the
        /// output stream ends.
        /// </summary>
        readonly BlockingCollection<string> mLines = new BlockingCollection<string>();
        public readonly string DataDir;

        public Phone(Action<string> seed = null, TestServer server = null)
        {
            DataDir = Path.Combine(Path.GetTempPath(), "romhelper-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            // The seed runs before start, so the preference files it writes exist when the app
            // first reads them.
            seed?.Invoke(DataDir);
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(DataDir);
            if (server != null)
            {
                // Points the child's standard proxy and certificate-file variables at the test
                // server, so its HTTPS requests go there.
                start.Environment["HTTPS_PROXY"] = "http://127.0.0.1:" + server.Port;
                start.Environment["SSL_CERT_FILE"] = server.CaFile;
            }
            mProcess = Process.Start(start);
            mProcess.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null)
                {
                    mLines.CompleteAdding();
                }
                else
                {
                    mLines.Add(e.Data);
                }
            };
            mProcess.BeginOutputReadLine();
            // Consumes the start output up to the first prompt, so the first Do sees only its own
            // output.
            Read();
        }

        /// <summary>A started app whose start message was already read, with its first downloads done.</summary>
        public static Phone Ready(Action<string> seed = null, TestServer server = null)
        {
            var phone = new Phone(dir =>
            {
                // Marks the welcome message read so no start dialog covers the screen. A caller's
                // AppMessage seed is written after this and replaces it.
                Prefs(dir, "AppMessage", "{\"msg_welcome_1\": 1}");
                seed?.Invoke(dir);
            }, server);
            phone.Do("wait");
            return phone;
        }

        /// <summary>Writes a preferences file of the app before it starts.</summary>
        public static void Prefs(string dataDir, string name, string json)
        {
            Directory.CreateDirectory(Path.Combine(dataDir, "shared_prefs"));
            File.WriteAllText(Path.Combine(dataDir, "shared_prefs", name + ".json"), json);
        }

        public string PrefsFile(string name)
        {
            var file = Path.Combine(DataDir, "shared_prefs", name + ".json");
            // A missing file reads as an empty string, so Contains asserts simply fail.
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        public bool Exited
        {
            // Returns false if the process is still running after five seconds.
            get { return mProcess.WaitForExit(5000); }
        }

        /// <summary>Runs one command and returns what the phone printed up to its prompt.</summary>
        public string Do(string command)
        {
            mProcess.StandardInput.WriteLine(command);
            mProcess.StandardInput.Flush();
            return Read();
        }

        /// <summary>Runs each command and returns what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            // Earlier outputs are dropped, so callers that need them make separate Do calls.
            string output = "";
            foreach (var command in commands)
            {
                output = Do(command);
            }
            return output;
        }

        string Read()
        {
            var output = new StringBuilder();
            // Each line may take up to 60 seconds. On a timeout or ended output, the text read so
            // far is returned without a prompt.
            while (mLines.TryTake(out var line, TimeSpan.FromSeconds(60)))
            {
                if (line == "phone>")
                {
                    return output.ToString();
                }
                output.AppendLine(line);
            }
            return output.ToString();
        }

        public void Dispose()
        {
            // An InvalidOperationException, such as when the process is gone by the time of the
            // check or the kill, is ignored.
            try
            {
                if (!mProcess.HasExited)
                {
                    mProcess.Kill();
                }
            }
            catch (InvalidOperationException)
            {
            }
            mProcess.Dispose();
            try
            {
                // An IOException, such as when the folder is still in use, leaves the folder
                // behind instead of failing the test.
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
