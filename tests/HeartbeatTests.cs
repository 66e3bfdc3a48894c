using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Syvilin.Bat1.Heartbeat;
using Xunit;

namespace Syvilin.Tests
{
    public class HeartbeatTests : IDisposable
    {
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string updatesFolder;
        /// <summary>
        /// Port 0 lets the system choose a free port. The listener is stopped so the server can
        /// bind that port.
        /// </summary>
        private readonly int port = FreePort();

        public HeartbeatTests()
        {
            updatesFolder = Path.Combine(dataFolder, "server");
            Directory.CreateDirectory(updatesFolder);
            // Two packages; 8.2.0 is the newest.
            File.WriteAllText(Path.Combine(updatesFolder, "bat1_8.2.0.msi"), "new package");
            File.WriteAllText(Path.Combine(updatesFolder, "bat1_8.1.0.msi"), "older package");
        }

        public void Dispose() => Directory.Delete(dataFolder, true);

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private Agent StartAgent(string version, string heartbeatAddress)
        {
            // Written before the agent is created, so Init reads this endpoint.
            File.WriteAllText(Path.Combine(dataFolder, SettingsStorage.Filename),
                "{\"Heartbeat\":{\"Endpoints\":[{\"Type\":\"Heartbeat\",\"Address\":\"" + heartbeatAddress + "\"}]}}");
            var agent = new Agent("Bat1", new Version(version), dataFolder);
            agent.Init();
            return agent;
        }

        [Fact]
        public void NoUpdateWhenTheServersVersionIsNotNewer()
        {
            using (var server = new HeartbeatServer.Server(port, updatesFolder))
            using (var agent = StartAgent("8.2.0.0", $"http://127.0.0.1:{port}/v1"))
            {
                server.Start();
                var raised = false;
                agent.NewVersion += (s, e) => raised = true;
                agent.CheckUpdate().GetAwaiter().GetResult();

                // One check sends exactly one heartbeat.
                Assert.Equal(1, server.Heartbeats);
                Assert.False(raised);
                Assert.False(agent.UpdateIsReady);
                // No download is made when the server's version is not newer.
                Assert.False(Directory.Exists(Path.Combine(dataFolder, "Updates")));
            }
        }

        [Fact]
        public void NewerUpdateIsDownloadedAndAnnounced()
        {
            using (var server = new HeartbeatServer.Server(port, updatesFolder))
            using (var agent = StartAgent("8.1.0.0", $"http://127.0.0.1:{port}/v1"))
            {
                server.Start();
                var raised = false;
                agent.NewVersion += (s, e) => raised = true;
                agent.CheckUpdate().GetAwaiter().GetResult();

                Assert.True(raised);
                Assert.True(agent.UpdateIsReady);
                // Only the newest package is downloaded.
                Assert.Equal("new package", File.ReadAllText(Path.Combine(dataFolder, "Updates", "bat1_8.2.0.msi")));
                Assert.Equal("8.2.0", agent.Settings.Heartbeat.UpdateInfo.Version);
            }
        }

        [Fact]
        public void ServerEndpointIsSaved()
        {
            using (var server = new HeartbeatServer.Server(port, updatesFolder))
            using (var agent = StartAgent("8.2.0.0", $"http://127.0.0.1:{port}/v1/"))
            {
                server.Start();
                agent.CheckUpdate().GetAwaiter().GetResult();

                var saved = JsonConvert.DeserializeObject<HeartbeatConfiguration>(File.ReadAllText(Path.Combine(dataFolder, SettingsStorage.Filename)));
                // The trailing slash of the given address is dropped when saved.
                Assert.Equal($"http://127.0.0.1:{port}/v1", saved.Heartbeat.Endpoints.Single().Address);
            }
        }

        [Fact]
        public void UnreachableServerIsNotFatalAndTheNextCheckRetries()
        {
            // No server listens on the port yet, and the check must not throw.
            using (var agent = StartAgent("8.1.0.0", $"http://127.0.0.1:{port}/v1"))
            {
                agent.CheckUpdate().GetAwaiter().GetResult();
                Assert.False(agent.UpdateIsReady);

                // The same port and address are now served, so the next check succeeds without a
                // restart.
                using (var server = new HeartbeatServer.Server(port, updatesFolder))
                {
                    server.Start();
                    agent.CheckUpdate().GetAwaiter().GetResult();
                    Assert.True(agent.UpdateIsReady);
                }
            }
        }
    }
}
