/*
 * Starts the server with dotnet on a free loopback port and blocks until its console output says
 * it is listening. The port is found by binding a TcpListener to port 0 and releasing it. The
 * server's path comes from an assembly metadata entry, and every line the server prints is kept so
 * tests can search it through Lines. Dispose kills the process and waits for it to exit.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace Lanvelio.Tests.Support
{
    /// <summary>
    /// The GalvanoWeb replacement, started on a free loopback port with its shipped data.
    /// </summary>
    public sealed class CareServer : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();
        readonly TaskCompletionSource<bool> listening = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public CareServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the OS choose a free port; the listener is stopped so the server can
            // bind that port.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";

            var dll = typeof(CareServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "GalvanoWeb").Value;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(dll) };
            start.ArgumentList.Add(dll);
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(Url);
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null)
                    return;
                // Output events arrive on another thread, so the list is locked here and in Lines.
                lock (lines)
                    lines.Add(e.Data);
                if (e.Data.Contains("Now listening on"))
                    listening.TrySetResult(true);
            };
            process.BeginOutputReadLine();
            // The constructor fails if the listening line has not appeared within 30 seconds.
            if (!listening.Task.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("GalvanoWeb did not start");
        }

        public string Url { get; }

        public string[] Lines
        {
            // Returns a copy, so callers can enumerate it while new lines keep arriving.
            get { lock (lines) return lines.ToArray(); }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }
}
