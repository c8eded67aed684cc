using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.App;
using ELNORO.RalnoRo.Droid;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>
    /// The app is one per process (Forms, FreshIOC, MessagingCenter), so its tests share one start:
    /// the backend stand-in on a free port, a fresh phone data folder as HOME, then the launcher
    /// activity as the phone starts it.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        readonly WebApplication _backend;
        readonly string _home = Path.Combine(Path.GetTempPath(), "phone-" + Path.GetRandomFileName());

        public AppFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _backend = Server.Backend.Start(port).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("WELVAZO_SERVICE_URL", $"http://127.0.0.1:{port}/");
            Directory.CreateDirectory(Path.Combine(_home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", _home);
            ActivityThread.Launch(typeof(MainActivity).Assembly);
        }

        public void Dispose()
        {
            _backend.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(_home, true);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
