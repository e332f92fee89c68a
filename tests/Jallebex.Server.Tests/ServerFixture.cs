/*
 * xUnit fixture whose InitializeAsync picks a port, builds the host through
 * Program.CreateHostBuilder with that URL, the server project's content root and the Production
 * environment, and starts it. DisposeAsync stops and disposes it, and Client hands out HTTP
 * clients aimed at it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace Jallebex.Server.Tests
{
    // The real server, started as Program starts it, on a free loopback port: one for all the tests.
    public class ServerFixture : IAsyncLifetime
    {
        private IHost host;

        public Uri BaseAddress { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system pick a free port; the listener stops at once so the
            // host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            BaseAddress = new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
            listener.Stop();
            // With the usual bin/Debug/framework output layout, five levels up from the test
            // output folder is the repository root.
            var contentRoot = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/Jallebex.Server"));
            host = Program.CreateHostBuilder(new[] { "--urls", BaseAddress.ToString(), "--contentRoot", contentRoot, "--environment", "Production" }).Build();
            await host.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await host.StopAsync();
            host.Dispose();
        }

        public HttpClient Client(CookieContainer cookies = null)
        {
            // Redirects are not followed, so tests can read the status and Location. A
            // caller-supplied CookieContainer lets a test expire cookies between requests.
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies ?? new CookieContainer() };
            return new HttpClient(handler) { BaseAddress = BaseAddress };
        }
    }
}
