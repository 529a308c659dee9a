/*
 * Runs the backend server as a separate dotnet process for one test and stops it on Dispose. The
 * constructor finds the built server below the solution folder, picks a free local port, gives the
 * server its own temporary data folder and waits until the server reports it is listening; only
 * then does it point the app at it through an environment variable. Every output line of the
 * server is queued, and MailedCode and Logged search that queue.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace JallaVio.Tests
{
    /// <summary>
    /// The backend stand-in (stubs/Server) started for the tests on a free port of this machine;
    /// the app is pointed at it through JALLAVIO_DOMAIN. Its log lines are kept, for the mails.
    /// </summary>
    sealed class Backend : IDisposable
    {
        readonly Process process;
        readonly ConcurrentQueue<string> log = new();

        public string Url { get; }

        public Backend(params string[] settings)
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test binaries to the folder holding the solution file.
            while (!File.Exists(Path.Combine(root, "JallaVio.slnx")))
                root = Path.GetDirectoryName(root);
            // The folder above the framework folder names the build configuration, e.g.
            // .../bin/Release/net10.0 gives Release, so the server is run from the same
            // configuration as the tests.
            var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            var dll = Path.Combine(root, "stubs", "Server", "bin", configuration, "net10.0", "Server.dll");

            // Port 0 lets the system pick a free port; the listener is stopped at once so that the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            // A new data folder for each backend keeps the accounts of different tests apart.
            var data = Path.Combine(Path.GetTempPath(), "jallavio-server-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            // Extra settings follow the fixed arguments, e.g. --AccessTokenSeconds 2.
            foreach (var arg in new[] { dll, "--urls", Url.TrimEnd('/'), "--DataDir", data }.Concat(settings))
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            var ready = new ManualResetEventSlim();
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                    return;
                log.Enqueue(e.Data);
                if (e.Data.Contains("Now listening on"))
                    ready.Set();
            };
            process.BeginOutputReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(30)))
                throw new InvalidOperationException("The backend did not start: " + string.Join("\n", log));
            // Set in this test process only once the server is ready, so services made afterwards
            // read this address.
            Environment.SetEnvironmentVariable("JALLAVIO_DOMAIN", Url);
        }

        /// <summary>The code of the last mail of that kind (register, reset) to the address.</summary>
        public string MailedCode(string email, string kind)
        {
            // Polls up to 100 times at 50 ms, about 5 seconds, so a mail line that is written a
            // little later is still found.
            for (int i = 0; i < 100; i++)
            {
                // Only whole lines match, and the address is escaped for the regex; LastOrDefault
                // keeps the newest match, so after a resend the new code wins.
                var match = log.Select(l => Regex.Match(l, "^MAIL to=" + Regex.Escape(email) + " kind=" + kind + " code=(\\w+)$")).LastOrDefault(m => m.Success);
                if (match != null)
                    return match.Groups[1].Value;
                Thread.Sleep(50);
            }
            throw new InvalidOperationException("No " + kind + " mail to " + email);
        }

        public bool Logged(string text) => log.Any(l => l.Contains(text));

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, then the wait lets it finish exiting.
            process.Kill(true);
            process.WaitForExit();
        }
    }
}
