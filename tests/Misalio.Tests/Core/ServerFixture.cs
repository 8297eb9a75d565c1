/*
 * Shared fixture for the "MisalioServer" collection. It starts the server assembly as a child
 * dotnet process on a local port and polls /api/ping until the server answers. It then sets
 * MISALIO_API_URL so MisalioApi calls go to that server, and Dispose kills the process.
 * MemoryStorage is a dictionary-backed IStorage used throughout the tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Services;
using Xunit;

namespace Misalio.Tests.Core {
    // Starts the Misalio server stand-in (stubs/MisalioServer) on a free local port and points MisalioApi at it.
    // Tests that reach MisalioApi join this collection; it runs apart from the others since one test moves MISALIO_API_URL.
    [CollectionDefinition("MisalioServer", DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<ServerFixture> {
    }

    public class ServerFixture : IDisposable {
        private readonly Process _server;
        /// <summary>
        /// The field initializer runs before the constructor body, so the port is chosen before the
        /// server is launched with it.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort();

        public ServerFixture() {
            // The server dll path comes from the test assembly's AssemblyMetadata entry keyed
            // "MisalioServer"; First throws if there is no such entry.
            var dll = typeof(ServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(it => it.Key == "MisalioServer").Value;
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url}") {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            })!;
            // Reading both redirected streams asynchronously keeps their pipes drained, so a
            // chatty server doesn't stall on a full buffer.
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();

            using var client = new HttpClient();
            // Polls up to 100 times, 200 ms apart (about 20 s). Once i reaches 100 or the process
            // has exited, the filter no longer catches the exception, so the constructor throws
            // instead of looping.
            for (var i = 0; ; i++) {
                try {
                    client.GetStringAsync(Url + "/api/ping").Wait();
                    break;
                }
                catch (AggregateException) when (i < 100 && !_server.HasExited) {
                    Thread.Sleep(200);
                }
            }
            Environment.SetEnvironmentVariable("MISALIO_API_URL", Url);
        }

        public static int FreePort() {
            // Port 0 lets the OS pick a free port; the listener is stopped so the caller can use
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() {
            _server.Kill();
            _server.Dispose();
        }
    }

    public class MemoryStorage : IStorage {
        public readonly Dictionary<string, string?> Values = new Dictionary<string, string?>();

        /// <summary>
        /// defaultValue is returned only when the key is absent; a stored value is returned as is.
        /// </summary>
        public string? LoadString(string key, string defaultValue = null) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public void SaveString(string key, string? value) {
            // Null removes the key rather than storing null, so a later LoadString sees it as
            // absent.
            if (value == null)
                Values.Remove(key);
            else
                Values[key] = value;
        }
    }
}
